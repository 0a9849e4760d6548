using System.Xml.Serialization;
namespace BrokerDataClasses.KTS
{
    public partial class KTSGoody2
    {
        /// <summary>
        /// Код ТН ВЭД товара КТС (графа 33 товара).
        /// </summary>
        [XmlIgnore]
        public string GoodsTNVEDCode
        {
            get { return g33; }
            set { g33 = value; }
        }
    }
}
