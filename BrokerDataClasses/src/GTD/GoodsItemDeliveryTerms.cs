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
    }
}
