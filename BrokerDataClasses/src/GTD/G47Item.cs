/*
 * Holds one calculated payment row of box 47: payment kind, tax base, rate with its currency and
 * unit parts, amount and the totals of a combined rate. All are plain auto-properties with no
 * checks of their own. The constructor that takes an owner stores it in MainObject; the
 * parameterless one leaves it unset.
 */
using System;
using System.Collections.Generic;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Строка расчёта платежа графы 47.
    /// </summary>
    public partial class G47Item : SaveObject
    {
        public G47Item()
        {
        }

        public G47Item(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public PaymentType PaymentType { get; set; }

        /// <summary>
        /// Several G47ItemType names share one value, so a comparison cannot tell them apart; for
        /// example, Nds, Main and Payment all equal Regular.
        /// </summary>
        public G47ItemType ItemType { get; set; }

        public G47RateType RateType { get; set; }

        public string PaymentModeCode { get; set; }

        public int LineNumber { get; set; }

        public decimal SborOsn { get; set; }

        public decimal SborDop { get; set; }

        public decimal RateSpec { get; set; }

        public decimal TaxBaseSpec { get; set; }

        public bool TaxBaseIsManualModeOn { get; set; }

        public string RateTNVEDQualifierCode2 { get; set; }

        public string RateTNVEDQualifierName2 { get; set; }

        public string PaymentCode { get; set; }

        public decimal PaymentAmount { get; set; }

        public string PaymentCurrencyCode { get; set; }

        public decimal TaxBase { get; set; }

        public string TaxBaseCurrencyCode { get; set; }

        public byte TaxSign { get; set; }

        /// <summary>
        /// G47.ReCalcStringValue writes this into the box 47 text with up to four decimals in
        /// invariant culture, as it does TaxBase and PaymentAmount; for example, 12.50 becomes
        /// 12.5.
        /// </summary>
        public decimal Rate { get; set; }

        public string RateTypeCode { get; set; }

        public string RateCurrencyCode { get; set; }

        public string RateCurrencyCode2 { get; set; }

        public string RateTNVEDQualifierCode { get; set; }

        public decimal WeightingFactor { get; set; }

        /// <summary>
        /// Суммы по адвалорной (RateTotal) и специфической (RateTotal2) частям ставки.
        /// </summary>
        public decimal RateTotal { get; set; }

        public decimal RateTotal2 { get; set; }

        public decimal TotalSbor { get; set; }

        public string OperationsSign { get; set; }

        public string ComparisonResult { get; set; }

        public decimal TariffRate { get; set; }

        public int NumberDays { get; set; }

        public int NumberStages { get; set; }

        /// <summary>
        /// Assigning G47.NumberMonths sets this on every row at once, so the next box-level
        /// assignment overwrites a value set for one row.
        /// </summary>
        public int NumberMonths { get; set; }

        /// <summary>
        /// Строка только хранит значения: расчёт её не пересчитывает.
        /// </summary>
        public bool OnlySetValue { get; set; }
    }
}
