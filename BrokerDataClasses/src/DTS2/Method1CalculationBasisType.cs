namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Метод 1: цена сделки и косвенные платежи.
    /// </summary>
    public class Method1CalculationBasisType
    {
        public decimal DealCurrencyAmount { get; set; }

        public decimal DealNationalAmount { get; set; }

        public decimal IndirectNationalPayment { get; set; }

        public decimal BasisNationalAmount { get; set; }
    }
}
