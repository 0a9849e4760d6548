/*
 * Splits the method-1 figures for one goods entry into a calculation basis, additional sums and
 * deductions, each in its own class. All amounts are decimals stored as given, and none is derived
 * in this code.
 */
using Cloud.Dto.v1;

namespace Cloud.SDK.Models.DTS.Goods
{
    public class DTSMethod1Type
    {
        public Method1CalculationBasisType Method1CalculationBasis { get; set; }
        public Method1AdditionalSumType Method1AdditionalSum { get; set; }
        public Method1DeductionType Method1Deduction { get; set; }
    }

    public class Method1CalculationBasisType
    {
        public decimal DealCurrencyAmount { get; set; }
        public decimal DealNationalAmount { get; set; }
        public int CurrencyQuantity { get; set; }
        public decimal IndirectNationalPayment { get; set; }
        public int IndirectCurrencyQuantity { get; set; }
        /// <summary>
        /// BasisNationalAmount is a stored field and is not computed from the deal or indirect
        /// amounts above it.
        /// </summary>
        public decimal BasisNationalAmount { get; set; }
    }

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
        /// <summary>
        /// TotalAdditionalSum is not kept in step with the eleven amounts above, so setting one of
        /// them leaves it unchanged.
        /// </summary>
        public decimal TotalAdditionalSum { get; set; }
    }

    public class Method1DeductionType
    {
        public decimal BuildingAmount { get; set; }
        public decimal UnionTransportCharge { get; set; }
        public decimal UnionTaxPayment { get; set; }
        /// <summary>
        /// TotalDeductionAmount is likewise set apart from the three deductions above.
        /// </summary>
        public decimal TotalDeductionAmount { get; set; }
    }
}
