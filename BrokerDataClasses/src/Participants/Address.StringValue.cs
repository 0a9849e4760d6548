using System.Linq;
using System.Xml.Serialization;

namespace BrokerDataClasses
{
    public partial class Address
    {
        /// <summary>
        /// Адрес одной строкой: индекс, страна, регион, населённый пункт, улица и дом через ", ".
        /// </summary>
        [XmlIgnore]
        public string StringValue
        {
            get
            {
                return string.Join(", ", new[] { PostalCode, Country?.Name, Region, City, StreetHouse }
                    .Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
            }
        }
    }
}
