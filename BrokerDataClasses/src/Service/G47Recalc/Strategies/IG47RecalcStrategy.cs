// Plain stand-in of the absent customs-payment engine: a box-47 recalculation strategy of its new mechanism.
namespace BrokerDataClasses.Service.G47Recalc.Strategies
{
    /// <summary>
    /// Стратегия пересчёта гр.47 товара (вид G47StrategyKind).
    /// </summary>
    public interface IG47RecalcStrategy
    {
    }
}
