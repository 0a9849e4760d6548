using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Cloud.Dto.v1;

namespace Cloud.SDK.Models.Declaration.Main
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class MainContractTermType
  {
      public string ContractCurrencyCode { get; set; }
      public string ContractCurrencyName { get; set; }
      public decimal? TotalInvoiceAmount { get; set; }
      public decimal ContractCurrencyRate { get; set; }
      public string TradeCountryCode { get; set; }
      public string TradeCountryName { get; set; }
      public string DealFeatureCode { get; set; }
      public string DealNatureCode { get; set; }
      public DeliveryTermType DeliveryTerm { get; set; }
      public decimal? TotalCustCost { get; set; }
      public string CustCostCurrencyCode { get; set; }
      public DateTime RateCurrencyDate { get; set; }
      public DateTime DateCalculation { get; set; }
  }
}
