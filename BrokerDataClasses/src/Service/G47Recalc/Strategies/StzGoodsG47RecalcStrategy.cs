// Plain stand-in of the absent customs-payment engine: its box-47 strategy for special-zone (STZ) goods; it computes nothing.
namespace BrokerDataClasses.Service.G47Recalc.Strategies
{
    /// <summary>
    /// Пересчёт гр.47 товаров СТЗ (по строкам графы 40) в сессии пересчёта.
    /// </summary>
    public sealed class StzGoodsG47RecalcStrategy : IG47RecalcStrategy
    {
        public StzGoodsG47RecalcStrategy(WpfUiDispatcher uiDispatcher, RatesCollectionService ratesService, G47RecalcSession session)
        {
        }
    }
}
