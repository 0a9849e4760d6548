using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 2: отправитель.
    /// </summary>
    public class G2 : Declarant
    {
    }
}
