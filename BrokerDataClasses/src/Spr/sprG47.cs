namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Константы графы 47.
    /// </summary>
    public static partial class sprG47
    {
        /// <summary>
        /// Коды видов платежей-пеней (не сверяются со ставкой сбора). Перечня в репозитории нет - пуст.
        /// </summary>
        public static readonly string[] peniarray = new string[0];
    }
}
