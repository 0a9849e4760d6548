/*
 * Describes transport: a mode code, method, object name, a count of means, a nationality code and
 * an OnlyQuantity flag, plus an array of VehicleType entries. TransportMeansQuantity is a separate
 * int, so nothing in this class ties it to the array length. Each vehicle carries identifiers and
 * a VIN, gives kind, mark and nationality as code and name pairs, and holds up to two trailer
 * identifiers.
 */
namespace Cloud.Dto.v1
{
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
