namespace BrokerDataClasses.Reports
{
    /// <summary>
    /// Отчёты программы (ReportInfo.ID).
    /// </summary>
    public enum ReportID
    {
        /// <summary>Журнал ДТ за период.</summary>
        DTJournal,

        /// <summary>Транзитные декларации за период.</summary>
        Transit,

        /// <summary>ДТ по лицам, заполнившим гр. 54.</summary>
        Declarants,

        /// <summary>Страховой календарь: такого отчёта в списке программы (ReportList) нет, GetReport его не находит.</summary>
        InsuranceCalendar
    }
}
