using System.Xml.Serialization;

namespace BrokerDataClasses.Transit
{
    public partial class Money
    {
        /// <summary>Сумма, как её выводит печать (та же Count).</summary>
        [XmlIgnore]
        public decimal ElCount
        {
            get { return Count; }
        }
    }
}
