using Sector.Core;

namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    /// <summary>
    /// Строка графы 47 расчёта обеспечения уплаты.
    /// </summary>
    public class G47ItemPGC : G47Item
    {
        public G47ItemPGC()
        {
        }

        public G47ItemPGC(SaveObject mainObject) : base(mainObject)
        {
        }
    }
}
