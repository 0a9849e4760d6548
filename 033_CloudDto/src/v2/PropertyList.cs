using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    /// <summary>
    /// Wrapper serialised as an "items" array.
    /// </summary>
    public class PropertyList
    {
        [JsonPropertyName("items")]
        public Property[] Items {get; set;}
    }

    /// <summary>
    /// Generic property. Value is always a string, and DataType tells the reader how to interpret
    /// it.
    /// </summary>
    public class Property
    {
        /// <summary>
        /// Для всех свойств — значения должны браться из таблиц TPROPERTY.
        /// </summary>
        [JsonPropertyName("id")]
        public int ID { get; set; }

        [JsonPropertyName("value")]
        public string Value { get; set; }

        [JsonPropertyName("data_type")]
        public string DataType { get; set; }
    }
}
