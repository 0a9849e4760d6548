using System.Text.Json.Serialization;
namespace Cloud.Dto.v2
{
    /// <summary>
    /// One product, waste or heel record under processing conditions. InformationKindCode is an int
    /// here, while the field of the same name on GoodsCIM is a string, so values cannot be copied
    /// between them without conversion.
    /// </summary>
    public class GoodsConditionProduct
    {
        /// <summary>
        /// Таблица доп. сведений 10. Сведения о продуктах переработки/ Сведения об отходах/ Сведения об остатках. 
        /// </summary> 
        [JsonPropertyName("goods_tnved_code")]
        public string GoodsTNVEDCode { get; set; }

        /// <summary>
        /// Таблица доп. сведений 10. Сведения о продуктах переработки/ Сведения об отходах/ Сведения об остатках. 
        /// </summary> 
        [JsonPropertyName("goods_description")]
        public string GoodsDescription { get; set; }

        /// <summary>
        /// Таблица доп. сведений 10. Сведения о продуктах переработки/ Сведения об отходах/ Сведения об остатках. 
        /// </summary> 
        [JsonPropertyName("goods_quantity")]
        public QuantityType GoodsQuantity { get; set; }

        /// <summary>
        /// Таблица доп. сведений 10. Сведения о продуктах переработки/ Сведения об отходах/ Сведения об остатках. 
        /// </summary> 
        [JsonPropertyName("information_kind_code")]
        public int InformationKindCode { get; set; }

    }
}
