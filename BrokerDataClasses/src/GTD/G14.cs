using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 14: декларант.
    /// </summary>
    public class G14 : Declarant
    {
    }
}
