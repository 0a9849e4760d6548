using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 31: состояние товара.
    /// </summary>
    public partial class GoodsCondition : SaveObject
    {
    }
}
