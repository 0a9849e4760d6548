using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Cloud.SDK.Models.Declaration.Main
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class VehicleType
  {
      public string ActiveTransportIdentifier { get; set; }
      public string VIN { get; set; }
      public string TransportKindCode { get; set; }
      public string TransportKindName { get; set; }
      public string TransportMarkCode { get; set; }
      public string TransportMarkName { get; set; }
      public string TransportMeansNationalityCode { get; set; }
      public string TransportMeansNationalityName { get; set; }
      public string TransportIdentifier { get; set; }
      public bool TransportSign { get; set; }
      public string TrailerIdentifier { get; set; }
      public string SecondTrailerIdentifier { get; set; }
  }
}
