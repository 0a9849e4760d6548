namespace Cloud.Dto
{
    /// <summary>
    /// Статус курсов валют
    /// </summary>
    public enum CurrencyRateStatus
    {
        /// <summary>
        /// Актуальный
        /// </summary>
        Actual     = 1,

        /// <summary>
        /// Устаревший
        /// </summary>
        Outdated   = 2,

        /// <summary>
        /// Измененный вручную
        /// </summary>
        Manual     = 3
    }
}
