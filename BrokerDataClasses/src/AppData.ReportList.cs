using BrokerDataClasses.Reports;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        private static ReportList fReportList;

        /// <summary>
        /// Отчёты программы (заполняются при первом обращении).
        /// </summary>
        public static ReportList ReportList
        {
            get
            {
                if (fReportList == null)
                {
                    fReportList = new ReportList();
                    fReportList.Load();
                }
                return fReportList;
            }
        }

        /// <summary>
        /// Номера печатных шаблонов по видам документов (Report.GetTemplate).
        /// </summary>
        public enum ReportType
        {
            GTD = GTD_TemplateName.GTD
        }
    }
}
