using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Cloud.Dto.v1;

namespace Cloud.SDK.Models.Declaration.Main
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class PaymentType
  {
      public CustomsPaymentType[] CustomsPayment { get; set; }
      public DelayPaymentType[] DelayPayment { get; set; }
      public bool AutoTotalPaymentCalculation { get; set; }
      public bool AutoPaymentCalculation { get; set; }
      public bool AutoPenaltyCalculation { get; set; }
      public decimal SborOsn { get; set; }
      public decimal SborDop { get; set; }
      public string SborCurrencyCode { get; set; }
      public string SborCurrencyName { get; set; }
  }

  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
  public class CustomsPaymentType
  {
      public string PaymentModeCode { get; set; }
      public decimal PaymentAmount { get; set; }
      public string PaymentCurrencyCode { get; set; }
      public decimal CurrencyRate { get; set; }
      public string PaymentWayCode { get; set; }
      public string PrDocumentNumber { get; set; }
      public DateTime PrDocumentDate { get; set; }
      public decimal TotalAmount { get; set; }
      public ITNType ITN { get; set; }
      public bool IsBIN { get; set; }
      public bool IsIIN { get; set; }
      public CustomsPaymentType[] Details { get; set; }
  }

  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
  public class DelayPaymentType
  {
    public string PaymentModeCode { get; set; }
    public string DelayDocumentNumber { get; set; }
    public DateTime DelayDocumentDate { get; set; }
    public DateTime DelayDate { get; set; }
  }
}
