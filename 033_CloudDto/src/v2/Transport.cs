/*
 * Describes transport in JSON: a mode, a method, an object name, a count and nationality code for
 * the transport means, an only-quantity flag, and an array of TransportMean entries.
 */
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    public class Transport
    {
        // TBL023.K29_PKT2_A
        [JsonPropertyName("transport_mode_code")]
        public string TransportModeCode { get; set; }

        // TBL023.K29_PKT2_B
        [JsonPropertyName("method_transport")]
        public string MethodTransport { get; set; }

        // TBL023.K29_PKT2_B2
        [JsonPropertyName("name_object")]
        public string NameObject { get; set; }

        // TBL023.K29_PKT2_C
        [JsonPropertyName("transport_means_quantity")]
        public int TransportMeansQuantity { get; set; }

        // TBL023.K29_PKT3_A
        [JsonPropertyName("transport_nationality_code")]
        public string TransportNationalityCode { get; set; }

        // Используются только поля:
        // K29_PKT3_T 
        // K29_PKT3_M
        // K29_PKT3_O
        [JsonPropertyName("only_quantity")]
        public bool OnlyQuantity { get; set; }

        /// <summary>
        /// TransportMeansQuantity is a separate integer, so nothing here forces it to equal the
        /// length of this array. The array is null when its key is absent.
        /// </summary>
        [JsonPropertyName("transport_means")]
        public TransportMean[] TransportMeans { get; set; }
    }
}
