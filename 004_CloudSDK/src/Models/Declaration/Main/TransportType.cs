using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Cloud.SDK.Models.Declaration.Main
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class TransportType
  {
      public string TransportModeCode { get; set; }
      public string MethodTransport { get; set; }
      public string NameObject { get; set; }
      public int TransportMeansQuantity { get; set; }
      public string TransportNationalityCode { get; set; }
      public bool OnlyQuantity { get; set; }
      public VehicleType[] TransportMeans { get; set; }
  }
}
