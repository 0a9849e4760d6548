using System.Collections.Generic;

namespace BrokerDataClasses
{
    public partial class GoodsItemDeliveryTerms2
    {
        /// <summary>
        /// Условия поставки; редактор графы работает с первым элементом.
        /// </summary>
        public List<GoodsItemDeliveryTerms> GoodsItemDeliveryTermsList { get; set; } = new List<GoodsItemDeliveryTerms>();

        /// <summary>
        /// Убирает незаполненные условия поставки.
        /// </summary>
        public void ClearEmpty()
        {
            GoodsItemDeliveryTermsList.RemoveAll(t => t.IsEmpty);
        }
    }
}
