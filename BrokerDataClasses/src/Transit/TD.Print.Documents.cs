/*
 * Joins box 4's two stored parts for printing.
 */
using System.Linq;
using System.Xml.Serialization;

namespace BrokerDataClasses.Transit
{
    public partial class TD
    {
        /// <summary>Графа 4 для печати: заполненные части через пробел.</summary>
        [XmlIgnore]
        public string g4
        {
            // Blank parts are skipped and the rest trimmed: " 12" and null give "12".
            get { return string.Join(" ", new[] { g4_1, g4_2 }.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim())); }
        }
    }
}
