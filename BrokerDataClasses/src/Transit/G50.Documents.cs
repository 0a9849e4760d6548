using System.Xml.Serialization;

namespace BrokerDataClasses.Transit
{
    public partial class G50
    {
        /// <summary>Текст графы 50: принципал (наименование и адрес).</summary>
        [XmlIgnore]
        public string StringValue
        {
            get { return TDText.Join(Declarer.OrganizationName, TDText.Address(Declarer.Address)); }
        }

        /// <summary>Место (и дата), где принципал подписывает ТД.</summary>
        public string PlaceInfo { get; set; }
    }
}
