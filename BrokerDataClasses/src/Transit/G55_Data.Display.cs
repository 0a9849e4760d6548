using System.Xml.Serialization;

namespace BrokerDataClasses.Transit
{
    public partial class G55_Data
    {
        /// <summary>Перегрузка в контейнер и номер контейнера (графа 55 по решению 1).</summary>
        public bool IsContainer { get; set; }

        public string ContainerNumber { get; set; }

        /// <summary>Место перегрузки для формы: страна.</summary>
        [XmlIgnore]
        public string PlaceInfo
        {
            get { return TDText.Join(ReloadCountry.Code, ReloadCountry.Name); }
        }

        /// <summary>Новое транспортное средство для формы: номер и страна.</summary>
        [XmlIgnore]
        public string TransportInfo
        {
            get { return TDText.Join(ReloadingTransportMeans.TransportIdentifier, ReloadingTransportMeans.Country.Code); }
        }
    }
}
