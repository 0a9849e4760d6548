using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Cloud.SDK.Models.Declaration.Main
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [Serializable]
  [XmlType(AnonymousType = true)]
    public class BorderCustomsOfficeType
  {
      public string Code { get; set; }
      public string OfficeName { get; set; }
      public string CustomsCountryCode { get; set; }
  }
}
