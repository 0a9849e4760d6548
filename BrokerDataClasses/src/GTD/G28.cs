/*
 * Column 28 financial and bank data; the other partial of G28 adds the deal and payment fields.
 */
using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 28: финансовые и банковские сведения, документы реэкспорта.
    /// </summary>
    public partial class G28 : SaveObject
    {
        public string AdditionalFinancialData { get; set; }

        public string INN { get; set; }

        public string OKPO { get; set; }

        public string BankName { get; set; }

        /// <summary>
        /// BindingList lets bound views see rows added or removed.
        /// </summary>
        public BindingList<ReExpFinDocument> List { get; set; } = new BindingList<ReExpFinDocument>();
    }
}
