using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    /// <summary>
    /// Currency: code and name.
    /// </summary>
    public class Currency
    {
        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }
    }
}
