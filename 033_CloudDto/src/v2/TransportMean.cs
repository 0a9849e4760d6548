/*
 * Describes one transport means in JSON: active and main identifiers, a VIN, the kind, mark and
 * nationality each given as a code and a name, a sign flag, and up to two trailer identifiers.
 */
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    /// <summary>
    /// Each code is stored beside its name, so a code and its name can disagree, because this class
    /// does not look one up from the other. TransportSign is the only non-string field and reads as
    /// false when transport_sign is missing.
    /// </summary>
    public class TransportMean
    {
        // TBL021.K29_PKT3_D
        [JsonPropertyName("active_transport_identifier")]
        public string ActiveTransportIdentifier { get; set; }

        // TBL021.VIN_V
        [JsonPropertyName("vin")]
        public string VIN { get; set; }

        // TBL021.K29_PKT3_M_V
        [JsonPropertyName("transport_kind_code")]
        public string TransportKindCode { get; set; }

        // TBL021.NAME_VEH_KIND
        [JsonPropertyName("transport_kind_name")]
        public string TransportKindName { get; set; }

        // TBL021.K29_PKT3_T_V
        [JsonPropertyName("transport_mark_code")]
        public string TransportMarkCode { get; set; }

        // TBL021.MARKA
        [JsonPropertyName("transport_mark_name")]
        public string TransportMarkName { get; set; }

        // TBL021.K29_PKT3_V_V
        [JsonPropertyName("transport_means_nationality_code")]
        public string TransportMeansNationalityCode { get; set; }

        // TBL021.NAME_V
        [JsonPropertyName("transport_means_nationality_name")]
        public string TransportMeansNationalityName { get; set; }

        // TBL021.K29_PKT3_C
        [JsonPropertyName("transport_identifier")]
        public string TransportIdentifier { get; set; }
        
        // TBL021.K29_PKT3_O_V
        [JsonPropertyName("transport_sign")]
        public bool TransportSign { get; set; }

        // TBL021.K29_PKT3_G
        [JsonPropertyName("trailer_identifier")]
        public string TrailerIdentifier { get; set; }

        // TBL021.K29_PKT3_H
        [JsonPropertyName("second_trailer_identifier")]
        public string SecondTrailerIdentifier { get; set; }
    }
}
