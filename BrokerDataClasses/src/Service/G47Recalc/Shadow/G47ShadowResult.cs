using System;
using System.Collections.Generic;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Итог сверки задания: исход, причина (для отложенного), ошибка и строки суточной сводки.
    /// </summary>
    public class G47ShadowResult
    {
        public Guid JobId { get; set; }

        public G47ShadowOutcome Outcome { get; set; }

        public string Reason { get; set; }

        public G47ShadowError Error { get; set; }

        public List<G47ShadowDailyRow> Daily { get; } = new List<G47ShadowDailyRow>();
    }
}
