/*
 * Save outcomes, serialized as member names; OK is zero, the default value.
 */
using System.Text.Json.Serialization;

namespace Cloud.Dto
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum SaveStatus
    {
        OK,
        Conflict,
        Fail,
        OwnerConflict
    }
}
