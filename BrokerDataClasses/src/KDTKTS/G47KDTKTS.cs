using Sector.Core;
using BrokerDataClasses.KDT;

namespace BrokerDataClasses.KDTKTS
{
    /// <summary>
    /// Графа 47 корректировки таможенной стоимости и платежей.
    /// </summary>
    public partial class G47KDTKTS : G47Kdt
    {
        public G47KDTKTS()
        {
        }

        public G47KDTKTS(SaveObject mainObject) : base(mainObject)
        {
        }
    }
}
