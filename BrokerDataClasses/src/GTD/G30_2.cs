using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 30: местонахождение товаров.
    /// </summary>
    public partial class G30_2 : SaveObject
    {
    }
}
