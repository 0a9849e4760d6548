/*
 * Builds the pick list of cost-table calculation modes, and isKTS in the constructor decides which
 * entries it holds. A KTS gets two modes and anything else gets three. Each read-only Item pairs a
 * CalcCostMode code with its display name.
 */
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Способы расчёта общей таблицы расходов для выбора (Code - режим, Name - его название).
    /// </summary>
    public class sprCalcCostMode : List<sprCalcCostMode.Item>
    {
        public sprCalcCostMode(bool isKTS)
        {
            // The two branches share no entries, so a list built for one kind of document never
            // offers the other kind's modes.
            if (isKTS)
            {
                Add(new Item(CalcCostMode.Calculation, "Расчет"));
                Add(new Item(CalcCostMode.Customs, "По таможенной стоимости"));
            }
            else
            {
                Add(new Item(CalcCostMode.ByInvoice, "От фактурной стоимости"));
                Add(new Item(CalcCostMode.ByCustoms, "От таможенной стоимости"));
                Add(new Item(CalcCostMode.Manually, "Вручную"));
            }
        }

        public class Item
        {
            public Item(CalcCostMode code, string name)
            {
                Code = code;
                Name = name;
            }

            public CalcCostMode Code { get; }

            public string Name { get; }
        }
    }
}
