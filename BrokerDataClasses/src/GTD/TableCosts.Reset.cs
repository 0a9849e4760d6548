using System.Linq;

namespace BrokerDataClasses
{
    public partial class TableCosts
    {
        /// <summary>
        /// В таблице нет ни одного начисления или вычета (все строки 13а-24 нулевые).
        /// </summary>
        public bool IsEmpty()
        {
            return Totals.All(t => t.Value == 0M);
        }

        /// <summary>
        /// Таблица заново привязывается к декларации gtd (копия ДТ): итоги стоимостей и весов берутся
        /// по её товарам; без keepCosts начисления и вычеты удаляются (строки обнуляются и снова
        /// распределяются по весу брутто).
        /// </summary>
        public void Reset(GTD gtd, bool keepCosts = false)
        {
            MainObject = gtd;
            TotalInvoiceValue.Count = SumInvoiceValue;
            TotalCustomsValue = SumCustomsValue;
            TotalWeightBrutto = SumWeightBrutto;
            TotalWeightNetto = SumWeightNetto;
            if (keepCosts)
            {
                return;
            }
            foreach (TotalValue total in Totals)
            {
                SetDefaultValue(total.ChargesAndDeductionsType);
                total.Value = 0M;
            }
        }
    }
}
