using Sector.Core;
using BrokerDataClasses.KDT;

namespace BrokerDataClasses.KDTKTS
{
    /// <summary>
    /// Запись графы B корректировки таможенной стоимости и платежей.
    /// </summary>
    public class GBItemKDTKTS : GBItemKdt
    {
        public GBItemKDTKTS(SaveObject mainObject) : base(mainObject)
        {
        }
    }
}
