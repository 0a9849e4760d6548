/*
 * Maps one JSON entry of a customs representative list, with keys name, is_checked and
 * certificate_number, onto a plain property bag.
 */
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    public class CustomsRepresentativeItem
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("is_checked")]
        public bool IsChecked { get; set; }

        [JsonPropertyName("certificate_number")]
        public string CertificateNumber { get; set; }
    }
}
