using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Cloud.SDK.Models.Declaration.Goods
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class GoodsCIMDetailType
  {
      public string CIMMarkingFlag { get; set; }
      public bool CIMIndicator { get; set; }
      public bool MarkingCodeTypeIndicator { get; set; }
      public bool NeedAutoSetOldMarkingCode { get; set; }
      public int CIMQuantity { get; set; }
      public GoodsCIMRangeType[] CIMRange { get; set; }
  }

  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
  public class GoodsCIMRangeType
  {
    public string FirstCIMID { get; set; }
    public string LastCIMID { get; set; }
  }
}
