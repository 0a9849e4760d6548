using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    /// <summary>
    /// Wrapper that sends the delivery terms of a goods item under the "items" key.
    /// </summary>
    public class DeliveryTermList
    {
        [JsonPropertyName("items")]
        public DeliveryTerm[] Items { get; set; }
    }
}
