using System;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Строка суточной сводки сверок: день, режим (A - пересчёт документа, B - повтор пересчётов журнала),
    /// вид документа, документов, товаров и сошедшихся товаров.
    /// </summary>
    public class G47ShadowDailyRow
    {
        public DateTime Date { get; set; }

        public string Mode { get; set; }

        public string DocKind { get; set; }

        public int Docs { get; set; }

        public int Goods { get; set; }

        public int GoodsMatched { get; set; }
    }
}
