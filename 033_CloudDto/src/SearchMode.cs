/*
 * Search filter modes, serialized as names; All is zero, the default.
 */
using System.Text.Json.Serialization;

namespace Cloud.Dto
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum SearchMode
    {
        All,
        Registered,
        Draft,
    }
}
