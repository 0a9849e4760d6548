namespace Cloud.SDK.Enums
{
    /// <summary>
    /// Values are explicit, so the order of members can change freely but the numbers must stay
    /// fixed for stored calculations.
    /// </summary>
    public enum PaymentCalculationItemTypeEnum
    {
        /// <summary>
        /// Основные таможенные платежи
        /// </summary>
        Main = 0,

        /// <summary>
        /// Льготы
        /// </summary>
        Preference = 1,

        /// <summary>
        /// Таможенные платежи за временный ввоз
        /// </summary>
        TemporaryImportation = 2,

        /// <summary>
        /// Ревизия
        /// </summary>
        Revision = 3,

        /// <summary>
        /// Таможенные платежи после временного ввоза
        /// </summary>
        AfterTemporaryImportation = 4
    }
}
