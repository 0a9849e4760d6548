using System.Collections.Generic;

namespace BrokerDataClasses.Service.G47Recalc
{
    /// <summary>
    /// Несколько ставок-кандидатов на одно место расчёта (Key).
    /// </summary>
    public sealed class RateConflict
    {
        public RateConflict(RateKey key, IReadOnlyList<RateInfo> candidates)
        {
            Key = key;
            Candidates = candidates;
        }

        public RateKey Key { get; }

        public IReadOnlyList<RateInfo> Candidates { get; }
    }
}
