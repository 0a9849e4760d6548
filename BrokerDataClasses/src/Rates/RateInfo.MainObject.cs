using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class RateInfo
    {
        public RateInfo()
        {
        }

        /// <summary>
        /// Ставка, выбираемая для товара (или другой записи-владельца).
        /// </summary>
        public RateInfo(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        /// <summary>
        /// Товар (запись), для которого выбрана ставка.
        /// </summary>
        [XmlIgnore]
        public SaveObject MainObject { get; set; }

        /// <summary>
        /// Код вида платежа графы 47 (2010 - пошлина, 5010 - НДС...).
        /// </summary>
        public string PaymentCode { get; set; }

        /// <summary>
        /// Признак сочетания адвалорной и специфической частей ставки.
        /// </summary>
        public byte TaxSign { get; set; }

        /// <summary>
        /// Количество единиц, за которое дана специфическая часть ставки.
        /// </summary>
        public decimal TaxBase { get; set; }
    }
}
