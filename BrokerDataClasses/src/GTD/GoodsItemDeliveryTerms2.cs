using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 31: условия поставки товара.
    /// </summary>
    public partial class GoodsItemDeliveryTerms2 : SaveObject
    {
    }
}
