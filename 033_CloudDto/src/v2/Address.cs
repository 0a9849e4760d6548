/*
 * Same fields as v1 AddressType, each bound by JsonPropertyName to a snake_case JSON key. Renaming
 * a property keeps the wire format, while editing an attribute string changes it. Keys missing
 * from the JSON leave their property null.
 */
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    /// <summary>
    /// Postal address; StringValue holds the address as one line.
    /// </summary>
    public class Address
    {
        [JsonPropertyName("country_code")]
        public string CountryCode { get; set; }

        [JsonPropertyName("country_name")]
        public string CountryName { get; set; }

        [JsonPropertyName("region")]
        public string Region { get; set; }

        [JsonPropertyName("city")]
        public string City { get; set; }

        [JsonPropertyName("street_house")]
        public string StreetHouse { get; set; }

        [JsonPropertyName("postal_code")]
        public string PostalCode { get; set; }

        [JsonPropertyName("string_value")]
        public string StringValue { get; set; }
    }
}
