/*
 * Builds the graph 40 text from List each time it is read; XmlIgnore keeps it out of
 * serialization.
 */
using System.Linq;
using System.Xml.Serialization;

namespace BrokerDataClasses.Transit
{
    public partial class G40
    {
        /// <summary>Текст графы 40: заполненные документы через "; " (код вида, код, наименование, номер).</summary>
        [XmlIgnore]
        public string StringValue
        {
            get
            {
                // E.g. parts "09", null, " X ", "5" give "09 X 5"; rows with no filled part are
                // skipped rather than leaving empty "; " gaps.
                return string.Join("; ", List.Select(d => string.Join(" ", new[] { d.PrevDocCod, d.DocCode, d.DocName, d.DocNumber }
                    .Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim())))
                    .Where(t => t.Length != 0));
            }
        }
    }
}
