using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Строка расчёта платежа графы 47.
    /// </summary>
    public class G47Item
    {
        public PaymentType PaymentType { get; set; }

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
    }
}
