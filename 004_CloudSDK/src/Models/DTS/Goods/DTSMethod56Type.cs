/*
 * Holds the 56 method block as one basis class of twelve decimal cost items. It has no total field
 * and no logic, so any sum of them must be taken by the caller.
 */
namespace Cloud.SDK.Models.DTS.Goods
{
    public class DTSMethod56Type
    {
        public Method56BasisType Method56Basis { get; set; }
    }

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
    }
}
