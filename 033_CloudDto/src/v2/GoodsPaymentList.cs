/*
 * Table 39 payment list as JSON: a month count, then the GoodsPayment rows under the "items" key,
 * each row also carrying its own number_months.
 */
using System.Text.Json.Serialization;
namespace Cloud.Dto.v2
{
    public class GoodsPaymentList
    {
        /// <summary>
        /// Таблица 39. 
        /// </summary>
        [JsonPropertyName("number_months")]
        public int NumberMonths { get; set; }

        /// <summary>
        /// Таблица 39. 
        /// </summary>
        [JsonPropertyName("items")]
        public GoodsPayment[] Items { get; set; }
    }
}
