using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using GoodsRateType = Cloud.Dto.v1.GoodsRateType;
using DeliveryTermType = Cloud.Dto.v1.DeliveryTermType;
using GoodsSTZType = Cloud.Dto.v1.GoodsSTZType;
using GoodsPreferencyType = Cloud.Dto.v1.GoodsPreferencyType;
using GoodsProcedureType = Cloud.Dto.v1.GoodsProcedureType;
using GoodsQuotaType = Cloud.Dto.v1.GoodsQuotaType;
using GoodsPrecedingDocumentType = Cloud.Dto.v1.GoodsPrecedingDocumentType;
using GoodsPercentType = Cloud.Dto.v1.GoodsPercentType;
using PresentedDocumentType = Cloud.Dto.v1.PresentedDocumentType;
using Cloud.SDK.Models.Declaration.Goods;

namespace Cloud.SDK.Models.Declaration
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class GoodsType
  {
      public int Key { get; set; }
      public GoodsBodyType Body { get; set; }
      public GoodsMeasurementType Measurement { get; set; }
      public GoodsRateType Rate { get; set; }
      public GoodsDescriptionType Description { get; set; }
      public GoodsPackagingType Packaging { get; set; }
      public GoodsContainerType Container { get; set; }
      public GoodsExciseType[] Excise { get; set; }
      public DeliveryTermType[] DeliveryTerm { get; set; }
      public GoodsConditionType Condition { get; set; }
      public GoodsCIMDetailType CIMDetail { get; set; }
      public GoodsSTZType[] STZ { get; set; }
      public GoodsPreferencyType Preferency { get; set; }
      public GoodsProcedureType Procedure { get; set; }
      public GoodsQuotaType Quota { get; set; }
      public GoodsPrecedingDocumentType[] PrecedingDocument { get; set; }
      public GoodsPaymentsType Payment { get; set; }
      public GoodsPercentType Percent { get; set; }
      public PresentedDocumentType[] PresentedDocument { get; set; }
      public GoodsObjectVersionsType GoodsObjectVersions { get; set; }
  }
}
