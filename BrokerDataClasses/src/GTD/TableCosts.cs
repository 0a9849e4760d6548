using System.Linq;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Общая таблица расходов ДТ: итоги, введённые вручную (Total*), и суммы по товарам ДТ-владельца (Sum*).
    /// </summary>
    public partial class TableCosts : SaveObject
    {
        public TotalValue TotalInvoiceValue { get; set; } = new TotalValue();

        public decimal TotalCustomsValue { get; set; }

        public decimal TotalWeightBrutto { get; set; }

        public decimal TotalWeightNetto { get; set; }

        /// <summary>
        /// Режим расчёта; его смену видят страницы документа (стиль граф 12 и 22).
        /// </summary>
        public CalcCostMode CalcCostMode
        {
            get { return fCalcCostMode; }
            set { fCalcCostMode = value; DoPropertyChanged(nameof(CalcCostMode)); }
        }

        private CalcCostMode fCalcCostMode;

        public decimal SumInvoiceValue
        {
            get { return Goods.Sum(g => g.g42.Count); }
        }

        public decimal SumCustomsValue
        {
            get { return Goods.Sum(g => g.g45); }
        }

        public decimal SumWeightBrutto
        {
            get { return Goods.Sum(g => g.g35); }
        }

        public decimal SumWeightNetto
        {
            get { return Goods.Sum(g => g.g38); }
        }

        private System.Collections.Generic.IEnumerable<GTDGoody> Goods
        {
            get { return (MainObject as GTD)?.Goodys ?? Enumerable.Empty<GTDGoody>(); }
        }
    }
}
