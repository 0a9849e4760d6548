using Sector.Core;

namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    /// <summary>
    /// Запись графы B расчёта обеспечения уплаты.
    /// </summary>
    public class GBItemPGC : GBItem
    {
        public GBItemPGC(SaveObject mainObject) : base(mainObject)
        {
        }
    }
}
