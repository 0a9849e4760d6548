using Sector.Core;

namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    /// <summary>
    /// Запись графы B расчёта обеспечения уплаты.
    /// </summary>
    public class GBItemPGC : GBItem
    {
        /// <summary>Для XmlSerializer: запись без владельца.</summary>
        public GBItemPGC()
        {
        }

        public GBItemPGC(SaveObject mainObject) : base(mainObject)
        {
        }
    }
}
