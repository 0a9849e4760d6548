using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Cloud.SDK.Enums;

namespace Cloud.SDK.Models.Declaration.Main
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class RegimeType
  {
      public Cloud.Dto.Direction Direction { get; set; }
      public string CustomsProcedure { get; set; }
      public string CustomsModeCode { get; set; }
      public string CustomsModeName { get; set; }
      public string ElectronicDocumentSign { get; set; }
  }
}
