using System.CodeDom.Compiler;
using System.Xml.Serialization;
using Cloud.SDK.Enums;
using Cloud.Dto.v1;

namespace Cloud.SDK.Models.Declaration.Main
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class ExpenseTableType
  {
      public ExpenseTableDTSType DTS1 { get; set; }
      public decimal TotalOriginalInvoiceCost { get; set; }
      public decimal SumStatChargesAndDeductions { get; set; }
      public decimal SumStatWeight { get; set; }
      public decimal TotalWeightBrutto { get; set; }
      public decimal TotalWeightNetto { get; set; }
      public Cloud.Dto.CalculationCostMode CalcCostMode { get; set; }
      public Cloud.Dto.Direction Direction { get; set; }
      public TotalValueType AgentBonus { get; set; }
      public TotalValueType PackageExpenses { get; set; }
      public TotalValueType StoreCost { get; set; }
      public TotalValueType ProductionToolkitCost { get; set; }
      public TotalValueType WorkingStockCost { get; set; }
      public TotalValueType DesignPayment { get; set; }
      public TotalValueType IntellectualPropertyPayment { get; set; }
      public TotalValueType SellerIncome { get; set; }
      public TotalValueType BorderTransportCharges { get; set; }
      public TotalValueType LoadCharges { get; set; }
      public TotalValueType InsuranceCharges { get; set; }
      public TotalValueType BuildingAmount { get; set; }
      public TotalValueType UnionTransportCharge { get; set; }
      public TotalValueType UnionTaxPayment { get; set; }
      public TotalValueType TotalEx11 { get; set; }
  }

    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true)]
    public class TotalValueType
    {
        public string CurrencyCode { get; set; }
        public decimal Value { get; set; }
        public Cloud.Dto.AllocationAlgorithm AllocationAlgorithm { get; set; }
    }
}
