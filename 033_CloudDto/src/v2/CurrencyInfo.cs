using System;
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    /// <summary>
    /// Currency rate: Rate is for Base units of the currency on RateDate.
    /// </summary>
    public class CurrencyInfo
    {
        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("rate")]
        public decimal Rate { get; set; }

        [JsonPropertyName("base")]
        public int Base { get; set; }

        [JsonPropertyName("rate_date")]
        public DateTime RateDate { get; set; }

        [JsonPropertyName("status")]
        public CurrencyRateStatus Status { get; set; }
    }
}
