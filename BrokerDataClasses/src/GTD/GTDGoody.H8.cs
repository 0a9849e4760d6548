using System.Xml.Serialization;

namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        /// <summary>
        /// Подраздел 1 графы 33: код товара по ТН ВЭД (то же, что g33).
        /// </summary>
        [XmlIgnore]
        public string g33_1
        {
            get { return g33; }
            set { g33 = value; }
        }

        /// <summary>
        /// Признак классификатора в графе 33.
        /// </summary>
        public string g33_1_1 { get; set; }

        /// <summary>
        /// Ставка таможенного сбора в процентах (способ расчёта сбора SelectedSborMethod).
        /// </summary>
        public decimal SelectedSborPercent { get; set; }

        /// <summary>
        /// Графа 38: второе значение веса нетто.
        /// </summary>
        public decimal g38_2 { get; set; }
    }
}
