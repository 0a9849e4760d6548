using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using Cloud.Dto.v1;

namespace Cloud.SDK.Models.Declaration.Main
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class ExpenseTableDTSType
  {
      public CurrencyInfoType Currency { get; set; }
      public bool Column7A { get; set; }
      public bool Column7B { get; set; }
      public bool Column7C { get; set; }
      public string Column7CDescription { get; set; }
      public bool Column8A { get; set; }
      public bool Column8B { get; set; }
      public string LimitationDescription { get; set; }
      public bool Column9A { get; set; }
      public bool Column9B { get; set; }
      public bool Column9C { get; set; }
      public string PaymentDescription { get; set; }
      public string PaymentConditionDescription { get; set; }
      public string Column17 { get; set; }
      public string Column18 { get; set; }
      public DTSInvoiceDocumentype[] InvoiceDocuments { get; set; }
  }

  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
  public class DTSInvoiceDocumentype
  {
      public string PresentedDocumentModeCode { get; set; }
      public string PrDocumentName { get; set; }
      public string PrDocumentNumber { get; set; }
      public DateTime PrDocumentDate { get; set; }
  }
}
