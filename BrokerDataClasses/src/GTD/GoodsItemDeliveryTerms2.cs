using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 31: условия поставки товара.
    /// </summary>
    public class GoodsItemDeliveryTerms2 : SaveObject
    {
    }
}
