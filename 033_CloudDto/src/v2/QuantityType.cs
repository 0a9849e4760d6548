/*
 * Serializes an amount together with its unit's code and name under snake_case JSON keys.
 */
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    /// <summary>
    /// Quantity with its unit of measure.
    /// </summary>
    public class QuantityType
    {
        /// <summary>
        /// A decimal keeps the amount exact.
        /// </summary>
        [JsonPropertyName("quantity")]
        public decimal Quantity { get; set; }

        [JsonPropertyName("unit_code")]
        public string UnitCode { get; set; }

        [JsonPropertyName("unit_name")]
        public string UnitName { get; set; }
    }
}
