using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    /// <summary>
    /// The PGC document attached to a declaration. Only its id is known here; its other keys are kept
    /// as they came in Data, so they are written back unchanged.
    /// </summary>
    public class PGCInfo
    {
        [JsonPropertyName("id")]
        public Guid Id { get; set; }

        [JsonExtensionData]
        public Dictionary<string, JsonElement> Data { get; set; }
    }
}
