using Sector.Core;

namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    /// <summary>
    /// Документ графы 44 товара расчёта обеспечения.
    /// </summary>
    public class PGCG44_Data : G44_Data
    {
        public PGCG44_Data()
        {
        }

        public PGCG44_Data(SaveObject aMainObject)
            : base(aMainObject)
        {
        }
    }
}
