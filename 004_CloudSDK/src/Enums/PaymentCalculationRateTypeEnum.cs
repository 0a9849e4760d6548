namespace Cloud.SDK.Enums
{
    /// <summary>
    /// None is zero, so an unset rate reads as no rate; the other members take implicit values 1, 2
    /// and 3 in declaration order.
    /// </summary>
    public enum PaymentCalculationRateTypeEnum
    {
        /// <summary>
        /// Отсутствует
        /// </summary>
        None = 0,

        /// <summary>
        /// Адвалорная
        /// </summary>
        Advalor,

        /// <summary>
        /// Специфическая
        /// </summary>
        Specific,

        /// <summary>
        /// Комбинированная
        /// </summary>
        Combined
    }
}
