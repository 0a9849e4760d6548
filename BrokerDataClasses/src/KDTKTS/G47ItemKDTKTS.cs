using Sector.Core;
using BrokerDataClasses.KDT;

namespace BrokerDataClasses.KDTKTS
{
    /// <summary>
    /// Строка графы 47 корректировки таможенной стоимости и платежей.
    /// </summary>
    public class G47ItemKDTKTS : G47ItemKdt
    {
        public G47ItemKDTKTS()
        {
        }

        public G47ItemKDTKTS(SaveObject mainObject) : base(mainObject)
        {
        }
    }
}
