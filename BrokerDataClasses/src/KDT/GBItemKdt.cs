using Sector.Core;

namespace BrokerDataClasses.KDT
{
    /// <summary>
    /// Запись графы B корректировки.
    /// </summary>
    public class GBItemKdt : GBItem
    {
        public GBItemKdt(SaveObject mainObject) : base(mainObject)
        {
        }
    }
}
