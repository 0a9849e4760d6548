/*
 * Builds the fixed pick list of ways to spread a cost-table row over goods. The constructor fills
 * it with three entries, and each Item pairs an AllocationAlgorithm code with its display name.
 */
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Способы распределения строк общей таблицы расходов для выбора (Code - способ, Name - название).
    /// </summary>
    public class sprAllocationAlgorithm : List<sprAllocationAlgorithm.Item>
    {
        public sprAllocationAlgorithm()
        {
            // Entries appear in the order they are added. Weight brutto comes first, matching the
            // default that TableCosts gives every row.
            Add(new Item(AllocationAlgorithm.WeightBrutto, "По весу брутто"));
            Add(new Item(AllocationAlgorithm.CostPrice, "По стоимости"));
            Add(new Item(AllocationAlgorithm.Manually, "Вручную по товарам"));
        }

        public class Item
        {
            public Item(AllocationAlgorithm code, string name)
            {
                Code = code;
                Name = name;
            }

            public AllocationAlgorithm Code { get; }

            public string Name { get; }
        }
    }
}
