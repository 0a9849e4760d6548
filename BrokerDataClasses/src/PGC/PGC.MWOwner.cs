using System;

namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    public partial class PGC
    {
        /// <summary>
        /// ID декларации, к которой относится документ.
        /// </summary>
        public Guid OwnerID { get; set; }

        /// <summary>
        /// Курсы валют документа.
        /// </summary>
        public CurrencyList CurrencyList { get; set; } = new CurrencyList();
    }
}
