using Sector.Core;

namespace BrokerDataClasses.KDT
{
    /// <summary>
    /// Корректировка декларации на товары (КДТ).
    /// </summary>
    public partial class KDT : GTD
    {
    }
}
