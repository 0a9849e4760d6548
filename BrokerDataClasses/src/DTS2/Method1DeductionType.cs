namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Метод 1: вычеты.
    /// </summary>
    public class Method1DeductionType
    {
        public decimal BuildingAmount { get; set; }

        public decimal UnionTransportCharge { get; set; }

        public decimal UnionTaxPayment { get; set; }

        public decimal TotalDeductionAmount { get; set; }
    }
}
