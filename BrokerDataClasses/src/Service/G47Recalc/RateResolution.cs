using System.Collections.Generic;

namespace BrokerDataClasses.Service.G47Recalc
{
    /// <summary>
    /// Ответ на конфликты ставок: выбранная ставка по ключу конфликта.
    /// </summary>
    public sealed class RateResolution
    {
        public RateResolution(IReadOnlyDictionary<string, RateInfo> rates, object state, bool isCancelled)
        {
            Rates = rates;
            State = state;
            IsCancelled = isCancelled;
        }

        public IReadOnlyDictionary<string, RateInfo> Rates { get; }

        public object State { get; }

        public bool IsCancelled { get; }
    }
}
