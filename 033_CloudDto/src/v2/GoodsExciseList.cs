using System.Text.Json.Serialization;
namespace Cloud.Dto.v2
{
    /// <summary>
    /// Wrapper that sends the excise stamp rows under the "items" key. Items is null when the key
    /// is absent, so check it before you iterate.
    /// </summary>
    public class GoodsExciseList
    {
        /// <summary>
        /// Таблица. Произвольная таблица табличная часть
        /// </summary> 
        [JsonPropertyName("items")]
        public GoodsExcise[] Items { get; set; }
    }
    /// <summary>
    /// One range of excise stamps. Every field, the quantity included, is a string, so no
    /// arithmetic or range check between the first and last number happens here.
    /// </summary>
    public class GoodsExcise
    {

        /// <summary>
        /// Таблица. Произвольная таблица строка потгруппы
        /// </summary> 
        [JsonPropertyName("excise_serieses")]
        public string ExciseSerieses { get; set; }

        /// <summary>
        /// Таблица. Произвольная таблица строка потгруппы
        /// </summary> 
        [JsonPropertyName("excise_first_number")]
        public string ExciseFirstNumber { get; set; }

        /// <summary>
        /// Таблица. Произвольная таблица строка потгруппы
        /// </summary> 
        [JsonPropertyName("excise_last_number")]
        public string ExciseLastNumber { get; set; }

        /// <summary>
        /// Таблица. Произвольная таблица строка потгруппы
        /// </summary> 
        [JsonPropertyName("excise_quantity")]
        public string ExciseQuantity { get; set; }

    }
}
