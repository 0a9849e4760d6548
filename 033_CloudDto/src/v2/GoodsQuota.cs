/*
 * Table 38 quota figures: a currency amount with two currency codes and a name, two QuantityType
 * quantities and the Rest4WriteoffCurrency amount. A decimal left out of the JSON reads as 0. A
 * string or QuantityType left out stays null.
 */
using System.Text.Json.Serialization;
namespace Cloud.Dto.v2
{
    public class GoodsQuota
    {
        /// <summary>
        /// Таблица 38
        /// </summary> 
        [JsonPropertyName("quota_currency_quantity")]
        public decimal QuotaCurrencyQuantity { get; set; }

        /// <summary>
        /// Таблица 38
        /// </summary> 
        [JsonPropertyName("quota_currency_code")]
        public string QuotaCurrencyCode { get; set; }

        /// <summary>
        /// A second currency code kept beside QuotaCurrencyCode, with no table 38 note of its own.
        /// Nothing in the class keeps the two codes in step, so callers must set each one.
        /// </summary>
        [JsonPropertyName("quota_currency_lat_code")]
        public string QuotaCurrencyLatCode { get; set; }

        /// <summary>
        /// Таблица 38
        /// </summary> 
        [JsonPropertyName("quota_currency_name")]
        public string QuotaCurrencyName { get; set; }


        /// <summary>
        /// Таблица 38
        /// </summary> 
        [JsonPropertyName("product_quantity_quota")]
        public QuantityType ProductQuantityQuota { get; set; }

        /// <summary>
        /// Таблица 38
        /// </summary> 
        [JsonPropertyName("supplementary_goods_quantity")]
        public QuantityType SupplementaryGoodsQuantity { get; set; }

        /// <summary>
        /// Таблица 38
        /// </summary> 
        [JsonPropertyName("rest_4_writeoff_currency")]
        public decimal Rest4WriteoffCurrency { get; set; }
    }
}
