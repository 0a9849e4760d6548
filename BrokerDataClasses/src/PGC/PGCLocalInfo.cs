using System;

namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    /// <summary>
    /// РОП декларации в локальной базе: есть ли и её ID.
    /// </summary>
    public class PGCLocalInfo
    {
        public bool Exists { get; set; }

        public Guid Id { get; set; }
    }
}
