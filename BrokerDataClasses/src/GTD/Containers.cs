using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 31: контейнеры товара.
    /// </summary>
    public partial class Containers : SaveObject
    {
    }
}
