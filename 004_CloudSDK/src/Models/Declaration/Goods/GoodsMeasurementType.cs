using Cloud.Dto.v1;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Cloud.SDK.Models.Declaration.Goods
{
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true)]
    public class GoodsMeasurementType
    {
        public QuantityType GoodsQuantity1 { get; set; }
        public QuantityType GoodsQuantity2 { get; set; }
        public QuantityType GoodsQuantity3 { get; set; }
        public QuantityType ElectricalEnergReceived { get; set; }
        public QuantityType ElectricalEnergGiven { get; set; }
        public decimal GrossWeightQuantity { get; set; }
        public decimal NetWeightQuantity { get; set; }
        public decimal NetWeightQuantity2 { get; set; }
        public decimal OriginalInvoiceCost { get; set; }
        public decimal InvoicedCost { get; set; }
        public decimal CustomsCost { get; set; }
        public decimal StatisticalCost { get; set; }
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
        public decimal BuildingAmount { get; set; }
        public decimal UnionTransportCharge { get; set; }
        public decimal UnionTaxPayment { get; set; }
        public decimal CostEX11 { get; set; }
    }
}
