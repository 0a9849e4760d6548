namespace Cloud.Dto
{
    /// <summary>
    /// Страны-программы ЕАЭС
    /// </summary>
    public enum CountryProgram
    {
        /// <summary>
        /// Values are ISO 3166 numeric country codes, so they must not be renumbered.
        /// </summary>
        KZ = 398,
        RU = 643,
        BL = 112
    }
}
