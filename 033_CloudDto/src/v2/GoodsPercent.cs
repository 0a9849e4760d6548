using System;
using System.Text.Json.Serialization;
namespace Cloud.Dto.v2
{
    /// <summary>
    /// Instalment interest for one goods line, made of an incoming part and an outgoing part. Date
    /// reads as DateTime.MinValue when absent.
    /// </summary>
    public class GoodsPercent
    {
        /// <summary>
        /// Таблица 40. Сведения о процентах первого отдела (3%) ()
        /// </summary>
        [JsonPropertyName("payment_in")]
        public GoodsPercentPaymentIn[] PaymentIn { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о процентах второго отдела (3%)
        /// </summary> 
        [JsonPropertyName("payment_out")]
        public GoodsPercentPaymentOut[] PaymentOut { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о процентах. 
        /// </summary> 
        [JsonPropertyName("date")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о процентах.
        /// </summary> 
        [JsonPropertyName("period")]
        public int Period { get; set; }
    }
    /// <summary>
    /// Row of the first section of interest. TotalAccrued is a string while TotalPaid is a decimal,
    /// so sums across them need parsing first.
    /// </summary>
    public class GoodsPercentPaymentIn
    {
        /// <summary>
        /// Таблица 40. Сведения о процентах первого отдела (3%) 
        /// </summary> 
        [JsonPropertyName("payment_code")]
        public string PaymentCode { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о процентах первого отдела (3%) 
        /// </summary> 
        [JsonPropertyName("total_accrued")]
        public string TotalAccrued { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о процентах первого отдела (3%) 
        /// </summary> 
        [JsonPropertyName("three_percent")]
        public decimal ThreePercent { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о процентах первого отдела (3%) 
        /// </summary> 
        [JsonPropertyName("total_paid")]
        public decimal TotalPaid { get; set; }

        /// <summary>
        /// Всего оплачено за период (мес.)
        /// </summary> 
        [JsonPropertyName("paid_period_month")]
        public int PaidPeriodMonth { get; set; }

        /// <summary>
        /// Код вида процентного платежа
        /// </summary> 
        [JsonPropertyName("interest_payment_code")]
        public string InterestPaymentCode { get; set; }

        /// <summary>
        /// Код спецификации платежа
        /// </summary> 
        [JsonPropertyName("payment_specific_code")]
        public string PaymentSpecificCode { get; set; }
    }

    /// <summary>
    /// One instalment period. StartDate and EndDate are not checked for order. Payments nests full
    /// GoodsPayment rows, and each of them carries its own sys_ state.
    /// </summary>
    public class GoodsPercentPaymentOut
    {

        /// <summary>
        /// Таблица 40. Сведения о процентах второго отдела (3 %) 
        /// </summary> 
        [JsonPropertyName("start_date")]
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о процентах второго отдела (3 %) 
        /// </summary> 
        [JsonPropertyName("end_date")]
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о процентах второго отдела (3 %) 
        /// </summary> 
        [JsonPropertyName("interest_payment_code")]
        public string InterestPaymentCode { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о процентах второго отдела (3 %) 
        /// </summary> 
        [JsonPropertyName("installment_amount")]
        public decimal InstallmentAmount { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о процентах второго отдела (3 %) 
        /// </summary> 
        [JsonPropertyName("payment_amount")]
        public decimal PaymentAmount { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о процентах второго отдела (3 %) 
        /// </summary> 
        [JsonPropertyName("installment_interest")]
        public decimal InstallmentInterest { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о процентах второго отдела (3 %) 
        /// </summary> 
        [JsonPropertyName("payment_specific_code")]
        public string PaymentSpecificCode { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о процентах второго отдела (3 %) 
        /// </summary> 
        [JsonPropertyName("payments")]
        public GoodsPayment[] Payments { get; set; }
    }
}
