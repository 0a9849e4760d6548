/*
 * Groups customs payments and deferred payments with three auto-calculation flags and two fee
 * amounts in one currency. CustomsPaymentType nests itself through Details, so a payment can carry
 * a tree of sub-payments. Each sub-payment has its own amount, currency, rate, document and ITN.
 */
using System;

namespace Cloud.Dto.v1
{
    public class PaymentType
    {
        public CustomsPaymentType[] CustomsPayment { get; set; }
        public DelayPaymentType[] DelayPayment { get; set; }
        public bool AutoTotalPaymentCalculation { get; set; }
        public bool AutoPaymentCalculation { get; set; }
        public bool AutoPenaltyCalculation { get; set; }
        public decimal SborOsn { get; set; }
        public decimal SborDop { get; set; }
        public string SborCurrencyCode { get; set; }
        public string SborCurrencyName { get; set; }
    }

    public class CustomsPaymentType
    {
        public string PaymentModeCode { get; set; }
        public decimal PaymentAmount { get; set; }
        public string PaymentCurrencyCode { get; set; }
        public decimal CurrencyRate { get; set; }
        public string PaymentWayCode { get; set; }
        public string PrDocumentNumber { get; set; }
        public DateTime PrDocumentDate { get; set; }
        public decimal TotalAmount { get; set; }
        public ITNType ITN { get; set; }
        /// <summary>
        /// IsBIN and IsIIN are two independent flags, and no code here links their values.
        /// </summary>
        public bool IsBIN { get; set; }
        public bool IsIIN { get; set; }
        /// <summary>
        /// Each detail is itself a CustomsPaymentType, so code that walks payments must recurse
        /// through Details and handle a null array.
        /// </summary>
        public CustomsPaymentType[] Details { get; set; }
    }

    public class DelayPaymentType
    {
        public string PaymentModeCode { get; set; }
        public string DelayDocumentNumber { get; set; }
        public DateTime DelayDocumentDate { get; set; }
        /// <summary>
        /// This is a separate date from DelayDocumentDate, and both are non-nullable.
        /// </summary>
        public DateTime DelayDate { get; set; }
    }
}
