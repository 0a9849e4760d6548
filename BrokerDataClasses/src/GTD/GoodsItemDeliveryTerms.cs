using System.Linq;
using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Условия поставки товара: код условий и пункт поставки.
    /// </summary>
    public class GoodsItemDeliveryTerms : SaveObject
    {
        public GoodsItemDeliveryTerms()
        {
        }

        public GoodsItemDeliveryTerms(BrokerSaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string DeliveryTermsStringCode { get; set; }

        public string DeliveryPlace { get; set; }

        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(DeliveryTermsStringCode) && string.IsNullOrEmpty(DeliveryPlace); }
        }

        /// <summary>
        /// Текст условий поставки, собранный при чтении заново: код условий и пункт поставки о своих
        /// изменениях не сообщают.
        /// </summary>
        [XmlIgnore]
        public new string StringValue
        {
            get
            {
                ReCalcStringValue();
                return base.StringValue;
            }
            set { base.StringValue = value; }
        }

        /// <summary>
        /// Текст условий поставки: код условий и пункт поставки через пробел (пустые не пишутся).
        /// </summary>
        public override void ReCalcStringValue()
        {
            StringValue = string.Join(" ", new[] { DeliveryTermsStringCode, DeliveryPlace }.Where(s => !string.IsNullOrWhiteSpace(s)));
        }
    }
}
