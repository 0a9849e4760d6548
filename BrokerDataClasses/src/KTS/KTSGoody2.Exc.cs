using System.Xml.Serialization;

namespace BrokerDataClasses.KTS
{
    public partial class KTSGoody2
    {
        /// <summary>
        /// Преференции товара КТС (графа 36 товара).
        /// </summary>
        [XmlIgnore]
        public G36 Preferencii
        {
            get { return g36; }
            set { g36 = value; }
        }

        /// <summary>
        /// Вес брутто товара КТС (графа 35 товара).
        /// </summary>
        [XmlIgnore]
        public decimal GrossWeightQuantity
        {
            get { return g35; }
            set { g35 = value; }
        }
    }
}
