using System;
using System.Linq;
using System.Xml.Serialization;

namespace BrokerDataClasses
{
    public partial class IdentityCard
    {
        /// <summary>
        /// Документ одной строкой: вид, серия и номер, дата выдачи, кем выдан (пустые части пропускаются).
        /// </summary>
        [XmlIgnore]
        public string StringValue
        {
            get
            {
                string number = string.Join(" ", new[] { IdentityCardSeries, IdentityCardNumber }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
                string date = IdentityCardDate == DateTime.MinValue ? null : "от " + IdentityCardDate.ToString("dd.MM.yyyy");
                return string.Join(", ", new[] { IdentityCardName ?? IdentityCardType, number, date, OrganizationName }
                    .Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
            }
        }

        /// <summary>Сообщает формам, что StringValue надо перечитать.</summary>
        public void ReCalcStringValue()
        {
            DoPropertyChanged(nameof(StringValue));
        }
    }
}
