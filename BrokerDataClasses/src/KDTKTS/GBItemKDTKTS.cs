using Sector.Core;
using BrokerDataClasses.KDT;

namespace BrokerDataClasses.KDTKTS
{
    /// <summary>
    /// Запись графы B корректировки таможенной стоимости и платежей.
    /// </summary>
    public class GBItemKDTKTS : GBItemKdt
    {
        /// <summary>Для XmlSerializer: запись без владельца.</summary>
        public GBItemKDTKTS()
        {
        }

        public GBItemKDTKTS(SaveObject mainObject) : base(mainObject)
        {
        }
    }
}
