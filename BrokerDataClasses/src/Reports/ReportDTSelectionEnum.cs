using System.ComponentModel;

namespace BrokerDataClasses.Reports
{
    /// <summary>
    /// Отбор деклараций для отчёта (ReportInfo.ReportDTSelection): все или по состоянию в базе (значения DocStatusEnum).
    /// </summary>
    public enum ReportDTSelectionEnum
    {
        [Description("Все ДТ")]
        All = 0,

        [Description("ДТ в работе")]
        InWork = DocStatusEnum.InWork,

        [Description("ДТ в реестре")]
        InRegistry = DocStatusEnum.InRegistry
    }
}
