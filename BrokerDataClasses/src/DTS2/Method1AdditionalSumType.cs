namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Метод 1: дополнительные начисления (BorderPlace - место доставки до границы).
    /// </summary>
    public class Method1AdditionalSumType
    {
        public decimal AgentBonus { get; set; }

        public decimal PackageExpenses { get; set; }

        public decimal StoreCost { get; set; }

        public decimal ProductionToolkitCost { get; set; }

        public decimal WorkingStockCost { get; set; }

        public decimal DesignPayment { get; set; }

        public decimal IntellectualPropertyPayment { get; set; }

        public decimal SellerIncome { get; set; }

        public decimal BorderTransportCharges { get; set; }

        public decimal LoadCharges { get; set; }

        public decimal InsuranceCharges { get; set; }

        public decimal TotalAdditionalSum { get; set; }

        public string BorderPlace { get; set; }
    }
}
