/*
 * Shapes one JSON object holding per-currency rate entries plus the sbor currency code and the
 * euro_sbor amount, date and status. System.Text.Json fills it by key, and keys missing from the
 * input leave the amount at zero and the date at DateTime.MinValue.
 */
using System;
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    public class CurrencyList
    {
        // TCurrency_Rate
        [JsonPropertyName("currency_info")]
        public CurrencyInfo[] CurrencyInfo { get; set; }

        // TDECL.XS18000000
        [JsonPropertyName("sbor_currency_code")]
        public string SborCurrencyCode { get; set; }

        // TDECL.XS15000000
        [JsonPropertyName("euro_sbor")]
        public decimal EuroSbor { get; set; }

        // TDECL.XD04000000
        [JsonPropertyName("euro_sbor_date")]
        public DateTime EuroSborDate { get; set; }

        // TDECL.XG15000000
        [JsonPropertyName("euro_sbor_status")]
        public CurrencyRateStatus EuroSborStatus { get; set; }
    }
}
