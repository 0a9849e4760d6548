using Sector.Core;

namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// Товар ДТС-1 (графы 11-25 по товару); MainObject - ДТС.
    /// </summary>
    public class GoodyCost : SaveObject
    {
        public GoodyCost()
        {
        }

        public GoodyCost(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        /// <summary>Код ТН ВЭД товара.</summary>
        public string TNVED { get; set; }
    }
}
