namespace BrokerDataClasses.Service.G47Recalc
{
    /// <summary>
    /// Вид расчёта гр.47 товара в новом механизме.
    /// </summary>
    public enum G47StrategyKind
    {
        Standard,
        StzGoods
    }
}
