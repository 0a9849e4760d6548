/*
 * Keeps the STZ rows of box 31 in a BindingList and builds a summary text from them; StringValue
 * is a plain property, so ReCalcStringValue has to be called after the rows change.
 */
using System.ComponentModel;
using System.Linq;

namespace BrokerDataClasses
{
    public partial class GoodsSTZType
    {
        public BindingList<GoodsSTZTypeRec> List { get; set; } = new BindingList<GoodsSTZTypeRec>();

        /// <summary>
        /// Описания товаров списка через "; " (пересчитывается ReCalcStringValue).
        /// </summary>
        public string StringValue { get; set; }

        public void ReCalcStringValue()
        {
            // Blank descriptions are skipped, so rows "A", "" and "B" give "A; B".
            StringValue = string.Join("; ", List.Select(r => r.GoodDecscription).Where(s => !string.IsNullOrWhiteSpace(s)));
            DoPropertyChanged(nameof(StringValue));
        }

        /// <summary>
        /// Удаляет строки без описания.
        /// </summary>
        public void ClearEmpty()
        {
            // ToList takes a snapshot first, because removing rows while the Where query is still
            // enumerating List would break the enumeration.
            foreach (var rec in List.Where(r => string.IsNullOrWhiteSpace(r.GoodDecscription)).ToList())
            {
                List.Remove(rec);
            }
        }
    }
}
