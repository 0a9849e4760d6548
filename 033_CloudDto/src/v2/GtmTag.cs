/*
 * Name and value strings, sent under the JSON keys "name" and "value".
 */
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    public class GtmTag
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("value")]
        public string Value { get; set; }
    }
}
