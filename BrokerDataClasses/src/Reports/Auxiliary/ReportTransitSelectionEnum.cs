using System.ComponentModel;

namespace BrokerDataClasses.Reports.Auxiliary
{
    /// <summary>
    /// Отбор транзитных деклараций для отчёта по транзиту (ReportInfo.ReportDTSelection): все или по состоянию в базе.
    /// </summary>
    public enum ReportTransitSelectionEnum
    {
        [Description("Все ТД")]
        All = 0,

        [Description("ТД в работе")]
        InWork = DocStatusEnum.InWork,

        [Description("ТД в реестре")]
        InRegistry = DocStatusEnum.InRegistry
    }
}
