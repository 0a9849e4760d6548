// Plain stand-in of the absent customs-payment engine: the rates service of its new mechanism; it keeps no rates.
namespace BrokerDataClasses.Service.G47Recalc
{
    /// <summary>
    /// Ставки для стратегий пересчёта гр.47 нового механизма.
    /// </summary>
    public sealed class RatesCollectionService
    {
        public static RatesCollectionService Instance { get; } = new RatesCollectionService();

        private RatesCollectionService()
        {
        }

        /// <summary>
        /// Сброс кэша ставок. Заглушка ставок не хранит: сбрасывать нечего.
        /// </summary>
        public void InvalidateCache()
        {
        }
    }
}
