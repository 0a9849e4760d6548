using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Cloud.Dto.v1;

namespace Cloud.SDK.Models.Declaration.Goods
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class GoodsConditionType
  {
      public string RateOutputGoods { get; set; }
      public string GoodsIdentificationMethod { get; set; }
      public string Substitute { get; set; }
      public GoodsConditionProductType ProcessingProduct { get; set; }
      public GoodsConditionProductType[] WasteProducts { get; set; }
      public string WasteProductsStringValue { get; set; }
      public GoodsConditionProductType[] Heels { get; set; }
      public string HeelsStringValue { get; set; }
  }

  [GeneratedCode("xsd", "4.6.1055.0")]
  [Serializable]
  [XmlType(AnonymousType = true)]
  public class GoodsConditionProductType
  {
    public string GoodsTNVEDCode { get; set; }
    public string GoodsDescription { get; set; }
    public QuantityType GoodsQuantity { get; set; }
  }
}
