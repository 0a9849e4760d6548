using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 31: акцизные марки товара.
    /// </summary>
    public partial class Excise : SaveObject
    {
    }
}
