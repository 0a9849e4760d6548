using System;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Запуск пересчёта гр.47 в журнале документа: когда, откуда (Path), каким способом и по всем ли товарам.
    /// </summary>
    public class RecalcTriggerRecord
    {
        public DateTime At { get; set; }

        public string Path { get; set; }

        public RecalcKind Kind { get; set; }

        public bool AllGoods { get; set; }
    }
}
