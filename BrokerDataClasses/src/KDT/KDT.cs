using Sector.Core;

namespace BrokerDataClasses.KDT
{
    /// <summary>
    /// Корректировка декларации на товары (КДТ).
    /// </summary>
    public partial class KDT : SaveObject
    {
        public G54 g50_g54 { get; set; } = new G54();
    }
}
