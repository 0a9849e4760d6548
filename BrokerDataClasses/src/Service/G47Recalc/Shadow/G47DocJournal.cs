using System;
using System.Collections.Generic;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Журнал пересчётов гр.47 документа (journal.json): что и когда запускало пересчёт.
    /// </summary>
    public class G47DocJournal
    {
        public Guid DocId { get; set; }

        public string DocKind { get; set; }

        public List<RecalcTriggerRecord> Triggers { get; } = new List<RecalcTriggerRecord>();
    }
}
