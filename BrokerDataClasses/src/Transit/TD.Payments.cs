using System.Linq;
using System.Xml.Serialization;

namespace BrokerDataClasses.Transit
{
    public partial class TD
    {
        /// <summary>Число товаров документа.</summary>
        [XmlIgnore]
        public int CountGoody
        {
            get { return Goodys.Count; }
        }

        /// <summary>Направление документа, как в реестре: "ЭК" для экспорта, иначе "ИМ".</summary>
        [XmlIgnore]
        public string Direction
        {
            get { return Regime.Direction == BrokerDataClasses.Direction.Export ? "ЭК" : "ИМ"; }
        }

        /// <summary>Вес брутто документа: сумма граф 35 товаров.</summary>
        [XmlIgnore]
        public decimal SumG35
        {
            get { return Goodys.Sum(g => g.g35); }
        }
    }
}
