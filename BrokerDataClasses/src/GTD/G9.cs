using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 9: лицо, ответственное за финансовое урегулирование.
    /// </summary>
    public class G9 : Declarant
    {
    }
}
