/*
 * Holds the 236 method block: a basis amount for identical goods, a set of minus and plus
 * corrections, and two QuantityType quantities. The corrections are stored as given, and nothing
 * here sums them.
 */
using Cloud.Dto.v1;

namespace Cloud.SDK.Models.DTS.Goods
{
    public class DTSMethod236Type
    {
        public Method2BasisType Method2Basis { get; set; }
        public Method2DealCorrectType Method2DealCorrect { get; set; }
        public QuantityType IdenticalGoodsQuantity { get; set; }
        public QuantityType DeclaratedGoodsQuantity { get; set; }
    }

    public class Method2BasisType
    {
        public decimal IdenticalDealNationalAmount { get; set; }
    }

    public class Method2DealCorrectType
    {
        public decimal MinusQuantityCorrect { get; set; }
        public decimal MinusCommerceCorrect { get; set; }
        public decimal MinusBorderTransportCharges { get; set; }
        public decimal MinusLoadCharges { get; set; }
        public decimal MinusInsuranceCharges { get; set; }
        public decimal MinusTotalSum { get; set; }
        public decimal PlusQuantityCorrect { get; set; }
        public decimal PlusCommerceCorrect { get; set; }
        public decimal PlusBorderTransportCharges { get; set; }
        public decimal PlusLoadCharges { get; set; }
        public decimal PlusInsuranceCharges { get; set; }
        public decimal PlusTotalSum { get; set; }
        /// <summary>
        /// MinusTotalSum, PlusTotalSum and TotalDealCorrect are stored values, so changing a single
        /// correction does not update them.
        /// </summary>
        public decimal TotalDealCorrect { get; set; }
    }
}
