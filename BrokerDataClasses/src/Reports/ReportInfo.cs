namespace BrokerDataClasses.Reports
{
    /// <summary>
    /// Отчёт: наименование и описание.
    /// </summary>
    public partial class ReportInfo
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }
}
