using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Cloud.SDK.Models.Declaration.Goods
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class GoodsContainerType
  {
      public int ContainerQuantity { get; set; }
      public string ContainerKind { get; set; }
      public GoodsContainerNumberType[] ContainerNumbers { get; set; }
  }

  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
  public class GoodsContainerNumberType
  {
    public string ContainerIdentificaror { get; set; }
    public bool FullIndicator { get; set; }
  }
}
