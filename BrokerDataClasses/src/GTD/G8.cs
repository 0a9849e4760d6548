using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 8: получатель.
    /// </summary>
    public class G8 : Declarant
    {
    }
}
