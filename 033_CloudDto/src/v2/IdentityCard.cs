/*
 * Maps a person's identity document to JSON for the v2 cloud DTOs. Each property is bound to a
 * snake_case key through JsonPropertyName, so renaming a property leaves the wire format
 * unchanged.
 */
using System;
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    /// <summary>
    /// Identity document of a person.
    /// </summary>
    public class IdentityCard
    {
        [JsonPropertyName("identity_card_code")]
        public string IdentityCardCode { get; set; }

        [JsonPropertyName("identity_card_name")]
        public string IdentityCardName { get; set; }

        [JsonPropertyName("identity_card_series")]
        public string IdentityCardSeries { get; set; }

        [JsonPropertyName("identity_card_number")]
        public string IdentityCardNumber { get; set; }

        /// <summary>
        /// This property is not nullable, so a missing key leaves it at DateTime.MinValue.
        /// </summary>
        [JsonPropertyName("identity_card_date")]
        public DateTime IdentityCardDate { get; set; }

        [JsonPropertyName("organization_name")]
        public string OrganizationName { get; set; }

        [JsonPropertyName("country_code")]
        public string CountryCode { get; set; }
    }
}
