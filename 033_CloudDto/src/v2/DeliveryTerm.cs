using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    /// <summary>
    /// Delivery terms (Incoterms code) and the place they refer to.
    /// </summary>
    public class DeliveryTerm
    {
        [JsonPropertyName("delivery_terms_string_code")]
        public string DeliveryTermsStringCode { get; set; }

        [JsonPropertyName("delivery_terms_numeric_code")]
        public string DeliveryTermsNumericCode { get; set; }

        [JsonPropertyName("delivery_place")]
        public string DeliveryPlace { get; set; }
    }
}
