namespace Cloud.Dto.v1
{
    /// <summary>
    /// Таможенные на границах (нумерация постоянная, обмен не требуется)
    /// Для продвинутого режима двойной переоформление
    /// </summary>
    public class BorderCustomsOfficeType
    {
        /// <summary>
        /// Office code.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Office name; not looked up from Code in this type.
        /// </summary>
        public string OfficeName { get; set; }

        /// <summary>
        /// Код страны расположения таможенного органа
        /// </summary>
        public string CustomsCountryCode { get; set; }
    }
}
