using Sector.Core;
using BrokerDataClasses.KDT;

namespace BrokerDataClasses.KDTKTS
{
    /// <summary>
    /// Графа B корректировки таможенной стоимости и платежей.
    /// </summary>
    public class GBKDTKTS : GBKdt
    {
        public GBKDTKTS()
        {
        }

        public GBKDTKTS(SaveObject mainObject) : base(mainObject)
        {
        }
    }
}
