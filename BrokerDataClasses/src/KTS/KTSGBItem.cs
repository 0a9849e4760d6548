using Sector.Core;

namespace BrokerDataClasses.KTS
{
    /// <summary>
    /// Запись графы B корректировки таможенной стоимости.
    /// </summary>
    public class KTSGBItem : GBItem
    {
        /// <summary>Для XmlSerializer: запись без владельца.</summary>
        public KTSGBItem()
        {
        }

        public KTSGBItem(SaveObject mainObject) : base(mainObject)
        {
        }
    }
}
