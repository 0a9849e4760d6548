/*
 * Plain holder for the method 5 cost components and border place. TableCosts maps each decimal
 * here, in declaration order, to a DTS-2 column label from 11 through 16. It allocates all of
 * them, since none is marked as a total.
 */
namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Метод 5: затраты на производство и доставку.
    /// </summary>
    public class Method56BasisType
    {
        public decimal ProductionStoreExpense { get; set; }

        public decimal PackageExpenses { get; set; }

        public decimal DesignPaymentProduction { get; set; }

        public decimal GoodsCost { get; set; }

        public decimal StoreCost { get; set; }

        public decimal ProductionToolkitCost { get; set; }

        public decimal ConsumablesCost { get; set; }

        public decimal DesignPayment { get; set; }

        public decimal CommerceExpense { get; set; }

        public decimal BorderTransportCharges { get; set; }

        public decimal LoadCharges { get; set; }

        public decimal InsuranceCharges { get; set; }

        public string BorderPlace { get; set; }
    }
}
