/*
 * Holds the 46 method block: a per-unit price with its UnitType, a set of deductions and the
 * declared quantity.
 */
using Cloud.Dto.v1;

namespace Cloud.SDK.Models.DTS.Goods
{
    public class DTSMethod46Type
    {
        public Method46BasisType Method46Basis { get; set; }
        public Method46DeductionType Method46Deduction { get; set; }
        public QuantityType DeclaratedGoodsQuantity { get; set; }
    }

    public class Method46BasisType
    {
        public decimal IdenticalDealNationalPrice { get; set; }
        public UnitType IdenticalDealUnit { get; set; }
    }

    public class Method46DeductionType
    {
        public decimal AgentCharge { get; set; }
        public decimal UnionTransportCharge { get; set; }
        public decimal UnionTaxPayment { get; set; }
        public decimal ProcessingAddedCost { get; set; }
        /// <summary>
        /// TotalDeductionAmount is stored on its own and is not recomputed from the four deductions
        /// above.
        /// </summary>
        public decimal TotalDeductionAmount { get; set; }
    }
}
