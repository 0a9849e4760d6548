using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using Cloud.SDK.Enums;
using Cloud.Dto.v1;

namespace Cloud.SDK.Models.Declaration.Main
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class DeclarationBodyType
  {
      public Guid Id { get; set; }
      public bool DeclarationRevoked { get; set; }
      public int Status { get; set; }
      public int CustomsRepresentativeId { get; set; }
      public int DocumentType { get; set; }
      public int DeclarationType { get; set; }
      public string Language { get; set; }
      public Guid OwnerId { get; set; }
      public string RefDocumentID { get; set; }
      public string DocumentID { get; set; }
      public string RegNum { get; set; }
      public string Name { get; set; }
      public string Comment { get; set; }
      public DateTime CreateDate { get; set; }
      public DateTime ReportDate { get; set; }
      public Guid UserId { get; set; }
      public bool ConsignorEqualDeclarant { get; set; }
      public bool ConsigneeEqualDeclarant { get; set; }
      public bool FinancialPersonEqualDeclarant { get; set; }
      public Cloud.Dto.CountryProgram CountryProgram { get; set; }
      public string RecipientCountryCode { get; set; }
      public RegistrationNumberType RegistrationNumber { get; set; }
      public RegimeType Regime { get; set; }
      public string SpecificationNumber { get; set; }
      public string SpecificationListNumber { get; set; }
      public string TotalPackageNumber { get; set; }
      public string DeclarationKind { get; set; }
      public bool IsNewFormatGoods { get; set; }
      public bool IsListGoodys { get; set; }
      public int TotalSheetNumber { get; set; }
      public int TotalGoodsNumber { get; set; }
      public bool MessageRatesDisabled { get; set; }
      public int KDTReport { get; set; }
      public bool ExcludeFromForeignGoodsReport { get; set; }
      public bool VtoSign { get; set; }
      public bool NeedSelectRates { get; set; }
      public bool NeedSelectTaxBase { get; set; }
      public int ConditionalRelease { get; set; }
      public string OriginCountryCode { get; set; }
      public string OriginCountryName { get; set; }
      public GtmTagType[] GtmTags { get; set; }
      public int GoodsKeyCounter { get; set; }
  }
}
