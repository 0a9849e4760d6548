using System.Linq;
using System.Xml.Serialization;

namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// Участник ДТС-1 (графа 1 - декларант, 2а - продавец, 2б - покупатель).
    /// </summary>
    public class DTSParticipant : Declarant
    {
        /// <summary>Участник одной строкой для графы на форме: наименование и адрес.</summary>
        [XmlIgnore]
        public string StringValue
        {
            get
            {
                return string.Join(", ", new[] { OrganizationName, Address?.StringValue }
                    .Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
            }
        }
    }
}
