using System.Linq;
using System.Xml.Serialization;

namespace BrokerDataClasses.Transit
{
    public partial class G18
    {
        /// <summary>Код страны регистрации (первого) транспортного средства.</summary>
        [XmlIgnore]
        public string CountryCode
        {
            get { return List.FirstOrDefault()?.Country.Code; }
        }
    }
}
