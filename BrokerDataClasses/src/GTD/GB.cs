using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа B: подробности подсчёта (платежи и их получатели).
    /// </summary>
    public partial class GB : SaveObject
    {
        public BindingList<GBItem> List { get; set; } = new BindingList<GBItem>();

        /// <summary>
        /// Все платежи графы: записи без разбивки и строки разбивки (Details) записей, у которых она есть.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<GBItem> FullList
        {
            get { return List.SelectMany(i => i.Details.Count == 0 ? new[] { i } : i.Details.ToArray()).ToList(); }
        }

        /// <summary>Текст графы: коды платежей через "; ".</summary>
        public string StringValue { get; set; }

        public void ReCalcStringValue()
        {
            StringValue = string.Join("; ", List.Where(i => !string.IsNullOrEmpty(i.PaymentCode)).Select(i => i.PaymentCode));
        }
    }
}
