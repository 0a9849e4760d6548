/*
 * Describes one cost-table row as a column label, a dotted property path and a total flag, and
 * reads or writes that field in a good through reflection. Owner walks the path from the good's
 * DTS_CUCustomsCostCalculation. That lets the same row work on the totals holder in TableCosts and
 * on each real good.
 */
using System.ComponentModel;
using System.Reflection;
using Sector.Core;

namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Строка таблицы расходов ДТС-2: поле расчёта таможенной стоимости (путь от
    /// DTS_CUCustomsCostCalculation), его графа и способ распределения по товарам.
    /// </summary>
    public class TableCostsItem : SaveObject
    {
        private AllocationAlgorithm fAllocationAlgorithm;

        public TableCostsItem(string graph, string path, bool isTotal)
        {
            Graph = graph;
            Path = path;
            IsTotal = isTotal;
        }

        /// <summary>
        /// Номер графы ДТС-2.
        /// </summary>
        public string Graph { get; }

        public string Path { get; }

        /// <summary>
        /// Итоговая графа (сумма других): не распределяется.
        /// </summary>
        public bool IsTotal { get; }

        public AllocationAlgorithm AllocationAlgorithm
        {
            get { return fAllocationAlgorithm; }
            set { fAllocationAlgorithm = value; DoPropertyChanged(nameof(AllocationAlgorithm)); }
        }

        public decimal GetValue(GoodsCustomsCostType goods)
        {
            object owner = Owner(goods, out PropertyInfo property);
            // The unboxing cast requires the target property to be declared decimal, so string
            // fields such as border places cannot be rows.
            return (decimal)property.GetValue(owner);
        }

        public void SetValue(GoodsCustomsCostType goods, decimal value)
        {
            object owner = Owner(goods, out PropertyInfo property);
            property.SetValue(owner, value);
        }

        private object Owner(GoodsCustomsCostType goods, out PropertyInfo property)
        {
            object owner = goods.DTS_CUCustomsCostCalculation;
            string[] names = Path.Split('.');
            // Every segment but the last is navigated. For
            // "DTSMethod1.Method1Deduction.BuildingAmount", owner ends as the Method1Deduction
            // object and the property found is BuildingAmount.
            for (int i = 0; i < names.Length - 1; i++)
            {
                // A misspelled segment makes GetProperty return null and this line throw. A null
                // intermediate object throws on GetType.
                owner = owner.GetType().GetProperty(names[i]).GetValue(owner);
            }
            property = owner.GetType().GetProperty(names[names.Length - 1]);
            return owner;
        }
    }
}
