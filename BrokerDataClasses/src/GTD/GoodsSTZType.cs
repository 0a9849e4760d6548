using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 31: сведения СТЗ товара.
    /// </summary>
    public partial class GoodsSTZType : SaveObject
    {
    }
}
