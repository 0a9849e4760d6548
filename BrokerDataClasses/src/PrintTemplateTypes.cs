namespace BrokerDataClasses
{
    /// <summary>
    /// Номера шаблонов печати, по которым страницы КТС подсвечивают поля (AppData.Report.GetTemplate).
    /// </summary>
    public static class PrintTemplateTypes
    {
        /// <summary>Декларация на товары (GTDMain, GetTemplate(1)).</summary>
        public const int PrintEntryGTD = GTD_TemplateName.GTD;

        /// <summary>КТС (KTSGoodsList, GetTemplate(15)).</summary>
        public const int PrintEntryKTS = 15;
    }
}
