// Plain stand-in of the absent customs-payment engine: its mass anti-dumping rate selection and the cache it keeps between declarations are not in the repository.
namespace BrokerDataClasses
{
    public static partial class Rates
    {
        /// <summary>
        /// Сброс кэша антидемпинговых ставок, выбранных массово для товаров ДТ. Массового выбора в
        /// заглушке нет, кэш не ведётся: сбрасывать нечего.
        /// </summary>
        public static void ClearMassAntiDumpCache()
        {
        }
    }
}
