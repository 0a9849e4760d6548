/*
 * Rate kinds, written to and read from JSON by member name.
 */
using System.Text.Json.Serialization;

namespace Cloud.Dto
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum RateType
    {
        None = 0,
        VTO = 1,
        ETT = 2
    }
}
