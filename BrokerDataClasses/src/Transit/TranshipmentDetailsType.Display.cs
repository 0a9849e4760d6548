using System.Xml.Serialization;

namespace BrokerDataClasses.Transit
{
    public partial class TranshipmentDetailsType
    {
        /// <summary>Место перегрузки для формы: место, таможня, страна.</summary>
        [XmlIgnore]
        public string PlaceInfo
        {
            get { return TDText.Join(PlaceName, CustomsOfficeCode, CustomsOfficeName, ReloadCountry.Code); }
        }

        /// <summary>Новое транспортное средство для формы: номер и страна регистрации.</summary>
        [XmlIgnore]
        public string TransportInfo
        {
            get { return TDText.Join(TransportMeansRegId, VehicleId, RegistrationNationalityCountry.Code); }
        }
    }
}
