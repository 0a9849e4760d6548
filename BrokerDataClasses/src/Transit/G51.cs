using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графа 51 ТД: таможенные органы транзита.
    /// </summary>
    public class G51 : SaveObject
    {
    }
}
