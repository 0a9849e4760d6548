using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Cloud.SDK.Models.Declaration.Main
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class GoodsLocationPlaceType
  {
      public string NumberCustomsZone { get; set; }
  }
}
