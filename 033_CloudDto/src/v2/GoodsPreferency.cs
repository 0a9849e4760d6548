/*
 * Table 36 preference data, held as four GoodsPreferencyItem entries: customs tax, customs duty,
 * excise and rate. Each entry pairs a code with a decimal ratio and a payment specification code.
 * System.Text.Json maps the entries through the snake_case names in JsonPropertyName.
 */
using System.Text.Json.Serialization;
namespace Cloud.Dto.v2
{
    public class GoodsPreferency
    {

        /// <summary>
        /// Таблица 36. 
        /// </summary>
        [JsonPropertyName("customs_tax")]
        public GoodsPreferencyItem CustomsTax { get; set; }

        /// <summary>
        /// Таблица 36. 
        /// </summary> 
        [JsonPropertyName("customs_duty")]
        public GoodsPreferencyItem CustomsDuty { get; set; }
        /// <summary>
        /// Таблица 36. 
        /// </summary> 
        [JsonPropertyName("excise")]
        public GoodsPreferencyItem Excise { get; set; }
        /// <summary>
        /// Таблица 36. 
        /// </summary> 
        [JsonPropertyName("rate")]
        public GoodsPreferencyItem Rate { get; set; }

    }

    /// <summary>
    /// A ratio missing from the JSON reads as 0, not null, because Ratio is a plain decimal. A zero
    /// therefore cannot be told apart from an absent value.
    /// </summary>
    public class GoodsPreferencyItem
    {
        /// <summary>
        /// Таблица 36. 
        /// </summary> 
        [JsonPropertyName("code")]
        public string Code { get; set; }

        /// <summary>
        /// Таблица 36. 
        /// </summary> 
        [JsonPropertyName("ratio")]
        public decimal Ratio { get; set; }
        /// <summary>
        /// Таблица 36. 
        /// </summary> 
        [JsonPropertyName("payment_specific_code")]
        public string PaymentSpecificCode { get; set; }
    }
}
