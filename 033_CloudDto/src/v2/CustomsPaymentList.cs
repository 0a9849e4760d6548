/*
 * Carries a list of customs payments between JSON and C# through System.Text.Json. Each payment
 * holds its mode, amount, currency and rate, a document reference, a total, tax identifiers and
 * its own nested list of payments of the same type. Value-typed fields cannot be null, so an
 * absent key reads as zero, false or DateTime.MinValue rather than as missing.
 */
using System;
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    public class CustomsPaymentList
    {
        [JsonPropertyName("items")]
        public CustomsPayment[] Items { get; set; }   
    }
    
    /// <summary>
    /// Details reuses CustomsPayment, so payments can nest as deep as the JSON goes, and a null
    /// Details ends the nesting. IsBIN and IsIIN are separate flags, so this class lets both or
    /// neither be true.
    /// </summary>
    public class CustomsPayment
    {
        // TCustom_Paym.PAY_MODE
        [JsonPropertyName("payment_mode_code")]
        public string PaymentModeCode { get; set; }

        // TCustom_Paym.PAY_SUM
        [JsonPropertyName("payment_amount")]
        public decimal PaymentAmount { get; set; }

        // TColCustomPayment.XI04000000
        [JsonPropertyName("payment_currency_code")]
        public string PaymentCurrencyCode { get; set; }

        // TCustom_Paym.CURRENCY_RATE
        [JsonPropertyName("currency_rate")]
        public decimal CurrencyRate { get; set; }

        // TPayExStates.STATE_NAME 
        [JsonPropertyName("payment_way_code")]
        public string PaymentWayCode { get; set; }

        // TCustom_Paym.DOC_NUM
        [JsonPropertyName("document_number")]
        public string DocumentNumber { get; set; }

        // TCustom_Paym.DOC_DATE
        [JsonPropertyName("document_date")]
        public DateTime DocumentDate { get; set; }

        // TCustom_Paym.PAY_TOTAL_SUM
        [JsonPropertyName("total_amount")]
        public decimal TotalAmount { get; set; }

        // TCustom_Paym.ITN
        [JsonPropertyName("itn")]
        public ITN ITN { get; set; }

        // TCustom_Paym.BIN_FL
        [JsonPropertyName("is_bin")]
        public bool IsBIN { get; set; }

        // TCustom_Paym.BIN_FL
        [JsonPropertyName("is_iin")]
        public bool IsIIN { get; set; }

        // TCustomerPayDetails
        [JsonPropertyName("details")]
        public CustomsPayment[] Details { get; set; }
    }
}
