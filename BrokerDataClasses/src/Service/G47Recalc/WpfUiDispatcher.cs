// Plain stand-in of the absent customs-payment engine: the UI-thread access its new mechanism's strategies are given.
namespace BrokerDataClasses.Service.G47Recalc
{
    /// <summary>
    /// Поток интерфейса (диспетчер WPF) для стратегий пересчёта гр.47.
    /// </summary>
    public sealed class WpfUiDispatcher
    {
    }
}
