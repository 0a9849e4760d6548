using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Cloud.SDK.Enums;
using Cloud.Dto.v1;

namespace Cloud.SDK.Models.Declaration.Goods
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class GoodsDescriptionType
  {
      public Cloud.Dto.GoodsDescriptionKind Kind { get; set; }
      public string GoodsDescription { get; set; }
      public string TnvedDescription { get; set; }
      public GoodsGroupInformationType[] GoodsGroupInformation { get; set; }
      public string IPORegistryNumber { get; set; }
      public decimal QuantityFact { get; set; }
      public decimal MaterialCost { get; set; }
      public string OilField { get; set; }
      public string TNVEDContract { get; set; }
      public DateTime DeliveryTime { get; set; }
      public DateTime DeliveryTimeEND { get; set; }
  }

  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
  public class GoodsGroupInformationType
  {
      public string GoodsDescription { get; set; }
      public string RKTNVED { get; set; }
      public string Manufacturer { get; set; }
      public DateTime DateIssue { get; set; }
      public String TradeMark { get; set; }
      public string GoodsMark { get; set; }
      public string GoodsModel { get; set; }
      public string GoodsMarking { get; set; }
      public string SerialNumber { get; set; }
      public string GoodsStandard { get; set; }
      public string GoodsSort { get; set; }
      public string WoodSortiment { get; set; }
      public string WoodKind { get; set; }
      public string Dimensions { get; set; }
      public QuantityType GoodsGroupQuantity { get; set; }
      public decimal InvoiceCost { get; set; }
      public bool PowerIndicator { get; set; }
      public bool MarkIndicator { get; set; }
      public bool ModelIndicator { get; set; }
      public string MarkCode { get; set; }
      public string EngineVolumeQuanity { get; set; }
      public string VINID { get; set; }
      public string BodyID { get; set; }
      public string EngineID { get; set; }
      public string ChassisID { get; set; }
      public string CabID { get; set; }
      public string IdentityCardNumber { get; set; }
      public decimal CarCost { get; set; }
      public double PowerWeightQuanity { get; set; }
      public string PowerUnitName { get; set; }
      public int PassedKilometerQuantity { get; set; }
      public string OfftakeYear { get; set; }
      public GtmTagType[] GtmTags { get; set; }
  }
}
