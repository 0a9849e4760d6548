/*
 * Plain holder for the method 4 deductions and their total. The total is stored as set, not summed
 * here.
 */
namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Метод 4: вычеты.
    /// </summary>
    public class Method46DeductionType
    {
        public decimal AgentCharge { get; set; }

        public decimal UnionTransportCharge { get; set; }

        public decimal UnionTaxPayment { get; set; }

        public decimal ProcessingAddedCost { get; set; }

        public decimal TotalDeductionAmount { get; set; }
    }
}
