using System.Text.Json.Serialization;
namespace Cloud.Dto.v2
{
    /// <summary>
    /// Wrapper that sends the table 35 rows under the "items" key. Items is null when the key is
    /// absent.
    /// </summary>
    public class GoodsSTZList
    {
        /// <summary>
        /// Таблица 35. Табличная часть.
        /// </summary> 
        [JsonPropertyName("items")]
        public GoodsSTZ[] Items { get; set; }
    }
    /// <summary>
    /// One row of table 35. The key "goods_decscription" is spelled as the service expects and must
    /// not be corrected.
    /// </summary>
    public class GoodsSTZ
    {
        /// <summary>
        /// Таблица 35. Таблица по строкам графа 1.
        /// </summary> 
        [JsonPropertyName("goods_decscription")]
        public string GoodsDecscription { get; set; }

        /// <summary>
        /// Таблица 35. Таблица по строкам графа 5.
        /// </summary> 
        [JsonPropertyName("quantity")]
        public QuantityType Quantity { get; set; }

    }
}
