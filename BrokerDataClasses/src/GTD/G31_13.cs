using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 31.13 (R2): код уровня маркировки и диапазоны кодов маркировки; StringValue - текст
    /// графы.
    /// </summary>
    public class G31_13 : SaveObject
    {
        public string MarkLevelCode { get; set; }

        public BindingList<G31_13Range> Ranges { get; set; } = new BindingList<G31_13Range>();

        public string StringValue { get; set; }

        /// <summary>Первые коды диапазонов через запятую.</summary>
        public void ReCalcStringValue()
        {
            StringValue = string.Join(", ", Ranges.Select(r => r.First).Where(s => !string.IsNullOrEmpty(s)));
        }
    }
}
