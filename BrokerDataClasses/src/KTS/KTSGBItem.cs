using Sector.Core;

namespace BrokerDataClasses.KTS
{
    /// <summary>
    /// Запись графы B корректировки таможенной стоимости.
    /// </summary>
    public class KTSGBItem : GBItem
    {
        public KTSGBItem(SaveObject mainObject) : base(mainObject)
        {
        }
    }
}
