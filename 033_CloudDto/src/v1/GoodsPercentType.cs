using System;

namespace Cloud.Dto.v1
{
    /// <summary>
    /// Installment and interest data. PaymentIn holds accrued items and PaymentOut holds per-period
    /// results.
    /// </summary>
    public class GoodsPercentType
    {
        /// <summary>
        /// Null when absent.
        /// </summary>
        public GoodsPercentPaymentInType[] PaymentIn { get; set; }


        /// <summary>
        /// One entry per reporting interval, each with its own StartDate and EndDate.
        /// </summary>
        public GoodsPercentPaymentOutType[] PaymentOut { get; set; }

        /// <summary>
        /// A non-nullable DateTime, so an absent value reads as DateTime.MinValue.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Integer period count; 0 when absent.
        /// </summary>
        public int Period { get; set; }
    }

    /// <summary>
    /// Accrued payment data for one payment code.
    /// </summary>
    public class GoodsPercentPaymentInType
    {
        /// <summary>
        /// 2.2.11 Код уплаты платежа начислённая
        /// totalAccruedRateCode
        /// </summary>
        public string PaymentCode { get; set; }


        /// <summary>
        /// 2.2.12 Итого начислено по 3% по коду уплаты
        /// ThreePercentTotalAccruedSum
        /// </summary>
        public string TotalAccrued { get; set; }

        /// <summary>
        /// 2.2.13 3% по коду уплаты
        /// ThreePercent
        /// </summary>
        public decimal ThreePercent { get; set; }

        /// <summary>
        /// 2.2.14 Итого оплачено платежей за предыдущие периоды
        /// totalPaidSum
        /// </summary>
        public decimal TotalPaid { get; set; }

        /// <summary>
        /// 2.2.15 Текущий месяц предыдущего отчетного периода
        /// paymentMonthPrevPeriodCode
        /// </summary>
        public int PaidPeriodMonth { get; set; }

        /// <summary>
        /// Paired with InterestPaymentCode on GoodsPercentPaymentOutType by name only.
        /// </summary>
        public string  InterestPaymentCode { get; set; }


        /// <summary>
        /// 2.2.17 Код платежа (определяется справочниками/классификаторами ЕАЭС)
        /// paymentCode
        /// </summary>
        public string PaymentSpecificCode { get; set; }
    }

    /// <summary>
    /// Result for one reporting interval. The code does not check StartDate &lt;= EndDate.
    /// </summary>
    public class GoodsPercentPaymentOutType
    {
        /// <summary>
        /// 2.2.18 Дата начала интервала «Отчетный период.
        /// beginPeriodDate
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// 2.2.19 Дата окончания интервала «Отчетный период»
        /// endPeriodDate
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 2.2.20 Код уплаты начисленной ставки рефинансирования
        /// paymentRateCode
        /// </summary>
        public string InterestPaymentCode { get; set; }

        /// <summary>
        /// 2.2.21 Сумма платежа за весь отчетный период
        /// totalAmountPeriod
        /// </summary>
        public decimal InstallmentAmount { get; set; }

        /// <summary>
        /// 2.2.22 «Авансовый» платеж в месяц
        /// advancePayment
        /// </summary>
        public decimal PaymentAmount { get; set; }

        /// <summary>
        /// 2.2.23 Начислено по ставке рефинансирования Центрального банка Российской Федерации
        /// refinancingRatePayment
        /// </summary>
        public decimal InstallmentInterest { get; set; }

        /// <summary>
        /// 2.2.24 Код платежа (определяется справочниками/классификаторами ЕАЭС)
        /// paymentCode
        /// </summary>
        public string PaymentSpecificCode { get; set; }

        /// <summary>
        /// Payment lines for the interval; null when absent.
        /// </summary>
        public GoodsPaymentItemType[] Payments { get; set; }
    }
}
