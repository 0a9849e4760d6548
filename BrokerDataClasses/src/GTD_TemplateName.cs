namespace BrokerDataClasses
{
    /// <summary>
    /// Номера шаблонов печати (AppData.Report.GetTemplate).
    /// </summary>
    public static class GTD_TemplateName
    {
        /// <summary>Декларация на товары (её же печатает GTDMain, GetTemplate(1)).</summary>
        public const int GTD = 1;
    }
}
