using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Cloud.SDK.Models.Declaration.Main
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class WarehousePlaceType
  {
      public string PrDocumentName { get; set; }
      public string PrDocumentNumber { get; set; }
      public DateTime? PrDocumentDate { get; set; }
      public string DocumentModeCode { get; set; }
  }
}
