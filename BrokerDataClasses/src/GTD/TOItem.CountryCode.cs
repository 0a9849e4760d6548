using System.Xml.Serialization;

namespace BrokerDataClasses
{
    public partial class TOItem
    {
        /// <summary>
        /// Страна таможенного органа (CountryTO) под именем кода страны.
        /// </summary>
        [XmlIgnore]
        public string CountryCode
        {
            get { return CountryTO; }
            set { CountryTO = value; }
        }
    }
}
