using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 31: упаковка товара.
    /// </summary>
    public partial class GoodsPacking : SaveObject
    {
    }
}
