/*
 * Holds the guarantee data of box 52 as plain values. The measure code and the address start as
 * new empty objects, and the dates are nullable, so an unset date is null rather than
 * DateTime.MinValue.
 */
using System;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 52: гарантия (обеспечение уплаты платежей).
    /// </summary>
    public class G52 : SaveObject
    {
        public CodeInfo MeasureCode { get; set; } = new CodeInfo();

        public string DocNumber { get; set; }

        public DateTime? DocDate { get; set; }

        public string GuaranteeName { get; set; }

        public string BIC { get; set; }

        public bool IsSoprovozhdenie { get; set; }

        public string GeneralNumber { get; set; }

        public DateTime? GeneralDate { get; set; }

        public string GuaranteeNumber { get; set; }

        public DateTime? GuaranteeDate { get; set; }

        public string AddGuaranteeNumber { get; set; }

        public DateTime? AddGuaranteeDate { get; set; }

        public Address GuaranteeAddress { get; set; } = new Address();
    }
}
