using System.Xml.Serialization;

namespace BrokerDataClasses
{
    public partial class CurrencyInfo
    {
        /// <summary>
        /// Буквенный код валюты курса.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Число единиц валюты, за которое дан курс (то же, что Quantity).
        /// </summary>
        [XmlIgnore]
        public int Base
        {
            get { return Quantity; }
            set { Quantity = value; }
        }
    }
}
