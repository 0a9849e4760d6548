using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Cloud.SDK.Models.Declaration.Main
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class GoodsLocationTransportType
  {
      public bool TransportKindIndicator { get; set; }
      public string TransporKind { get; set; }
      public string[] TransporIdentifier { get; set; }
  }
}
