/*
 * Holds the totals, currency rate, calculation dates, sbor amounts and calculation switches of a
 * declaration, read from the main_measurement key of Declaration.
 */
using System;
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    public class MainMeasurement
    {
        /// <summary>
        /// TotalPackageNumber is a string here, while DeclarationHeader types total_package_number
        /// as int; by default System.Text.Json does not convert between a JSON number and a string,
        /// so a payload value fits only one of them.
        /// </summary>
        [JsonPropertyName("total_package_number")]
        public string TotalPackageNumber { get; set; }

        [JsonPropertyName("total_invoice_amount")]
        public decimal TotalInvoiceAmount { get; set; }

        [JsonPropertyName("contract_currency_rate")]
        public decimal ContractCurrencyRate { get; set; }

        [JsonPropertyName("total_cust_cost")]
        public decimal TotalCustCost { get; set; }

        [JsonPropertyName("rate_currency_date")]
        public DateTime RateCurrencyDate { get; set; }

        [JsonPropertyName("date_calculation")]
        public DateTime DateCalculation { get; set; }

        [JsonPropertyName("total_gross_weight")]
        public decimal TotalGrossWeight { get; set; }

        [JsonPropertyName("total_net_weight")]
        public decimal TotalNetWeight { get; set; }

        /// <summary>
        /// The three auto flags and the two rate flags below are plain bools that read as false
        /// when their keys are absent.
        /// </summary>
        [JsonPropertyName("auto_total_payment_calculation")]
        public bool AutoTotalPaymentCalculation { get; set; }

        [JsonPropertyName("auto_payment_calculation")]
        public bool AutoPaymentCalculation { get; set; }

        [JsonPropertyName("auto_penalty_calculation")]
        public bool AutoPenaltyCalculation { get; set; }

        [JsonPropertyName("sbor_osn")]
        public decimal SborOsn { get; set; }

        [JsonPropertyName("sbor_dop")]
        public decimal SborDop { get; set; }

        [JsonPropertyName("message_rates_disabled")]
        public bool MessageRatesDisabled { get; set; }

        [JsonPropertyName("need_select_rates")]
        public bool NeedSelectRates { get; set; }
    }
}
