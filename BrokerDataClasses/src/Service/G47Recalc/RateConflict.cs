using System.Collections.Generic;

namespace BrokerDataClasses.Service.G47Recalc
{
    /// <summary>
    /// Несколько ставок-кандидатов на одно место расчёта (Key).
    /// </summary>
    public sealed class RateConflict
    {
        public RateConflict(string key, IReadOnlyList<RateInfo> candidates)
        {
            Key = key;
            Candidates = candidates;
        }

        public string Key { get; }

        public IReadOnlyList<RateInfo> Candidates { get; }
    }
}
