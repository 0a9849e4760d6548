using System.CodeDom.Compiler;
using System.Xml.Serialization;
using Cloud.Dto.v1;

namespace Cloud.SDK.Models.Declaration.Main
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class GoodsLocationType
  {
      public string InformationTypeCode { get; set; }
      public string InformationTypeName { get; set; }
      public string CustomsOffice { get; set; }
      public string CustomsCountryCode { get; set; }
      public string LocationName{ get; set; }
      public GoodsLocationPlaceType GoodsLocationPlace { get; set; }
      public WarehousePlaceType GoodsLocationWarehouse { get; set; }
      public GoodsLocationTransportType Transport { get; set; }
      public AddressType Address { get; set; }
      public string SVHName { get; set; }
      public bool IsRegistrySVH { get; set; }
  }
}
