// Plain stand-in of the absent customs-payment engine: its standard box-47 strategy; it computes nothing.
namespace BrokerDataClasses.Service.G47Recalc.Strategies
{
    /// <summary>
    /// Обычный пересчёт гр.47 товара.
    /// </summary>
    public sealed class StandardG47RecalcStrategy : IG47RecalcStrategy
    {
        public StandardG47RecalcStrategy(WpfUiDispatcher uiDispatcher)
        {
        }
    }
}
