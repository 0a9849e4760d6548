namespace BrokerDataClasses
{
    public partial class G31
    {
        /// <summary>
        /// Условия поставки товара форматов до версии 4; KTSMain2 при первой правке графы A2 переносит их в GoodsItemDeliveryTerms2.
        /// </summary>
        public GoodsItemDeliveryTerms GoodsItemDeliveryTerms { get; set; } = new GoodsItemDeliveryTerms();
    }
}
