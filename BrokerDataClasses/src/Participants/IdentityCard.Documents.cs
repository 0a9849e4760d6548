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

        /// <summary>Код вида документа числом (IdentityCardType); 0 - вид не выбран.</summary>
        [XmlIgnore]
        public int IdentityCardCode
        {
            get { return int.TryParse(IdentityCardType, out int code) ? code : 0; }
            set { IdentityCardType = value == 0 ? null : value.ToString(); }
        }

        /// <summary>Идентификационный номер физического лица.</summary>
        public string IDNumberFizL { get; set; }

        /// <summary>Сообщает формам, что StringValue надо перечитать.</summary>
        public void ReCalcStringValue()
        {
            DoPropertyChanged(nameof(StringValue));
        }
    }
}
