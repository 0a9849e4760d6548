using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Cloud.SDK.Models.Declaration.Main
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class ConsigmentType
  {
      public string ContainerIndicator { get; set; } 
      public string DispatchCountryCode { get; set; } 
      public string DispatchCountryName { get; set; }
      public string DestinationCountryCode { get; set; }
      public string DestinationCountryName { get; set; }
      public BorderCustomsOfficeType[] BorderCustomsOffice { get; set; }
      public TransportType DepartureArrivalTransport { get; set; }
      public TransportType BorderTransport { get; set; }
  }
}
