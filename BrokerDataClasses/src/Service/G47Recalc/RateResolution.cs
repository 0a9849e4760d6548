using System.Collections.Generic;

namespace BrokerDataClasses.Service.G47Recalc
{
    /// <summary>
    /// Ответ на конфликты ставок: выбранная ставка по ключу конфликта; goodyOverrides - выбор,
    /// особый для отдельных товаров (вызывающие передают null), alwaysUseFirst - дальше брать
    /// первую ставку без вопроса.
    /// </summary>
    public sealed class RateResolution
    {
        public RateResolution(IReadOnlyDictionary<RateKey, RateInfo> rates, object goodyOverrides, bool alwaysUseFirst)
        {
            Rates = rates;
            GoodyOverrides = goodyOverrides;
            AlwaysUseFirst = alwaysUseFirst;
        }

        public IReadOnlyDictionary<RateKey, RateInfo> Rates { get; }

        public object GoodyOverrides { get; }

        public bool AlwaysUseFirst { get; }
    }
}
