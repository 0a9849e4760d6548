using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графа 31 ТД: описание товара.
    /// </summary>
    public class G31 : SaveObject
    {
    }
}
