// Plain stand-in of the absent customs-payment engine: the key of its rate-request cache (GTDGoody.GetRates with a cache).
namespace BrokerDataClasses
{
    /// <summary>
    /// Ключ запроса ставок в кэше подбора ставок товаров.
    /// </summary>
    public sealed class RateRequestKey
    {
    }
}
