using Sector.Core;

namespace BrokerDataClasses.KDT
{
    /// <summary>
    /// Запись графы B корректировки.
    /// </summary>
    public class GBItemKdt : GBItem
    {
        /// <summary>Для XmlSerializer: запись без владельца.</summary>
        public GBItemKdt()
        {
        }

        public GBItemKdt(SaveObject mainObject) : base(mainObject)
        {
        }
    }
}
