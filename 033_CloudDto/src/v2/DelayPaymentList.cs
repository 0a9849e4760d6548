/*
 * Maps a JSON list of delayed payments, each with a payment mode code, the number and date of the
 * delay document, and a separate delay_date. Any missing date deserializes as DateTime.MinValue
 * rather than null.
 */
using System;
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    public class DelayPaymentList
    {
        [JsonPropertyName("items")]
        public DelayPayment[] Items { get; set; }    
    }

    public class DelayPayment
    {
        // TDelayPaym.PAY_MODE
        [JsonPropertyName("payment_mode_code")]
        public string PaymentModeCode { get; set; }

        // TDelayPaym.DOC_NUM
        [JsonPropertyName("delay_document_number")]
        public string DelayDocumentNumber { get; set; }

        // TDelayPaym.DOC_DATE
        [JsonPropertyName("delay_document_date")]
        public DateTime DelayDocumentDate { get; set; }

        // TDelayPaym.ALLOW_DATE
        [JsonPropertyName("delay_date")]
        public DateTime DelayDate { get; set; }
    }
}
