namespace BrokerDataClasses
{
    public partial class GoodsItemDeliveryTerms2
    {
        /// <summary>
        /// Текст подраздела поставки товаров, как он выводится в графе 31.
        /// </summary>
        public string StringValue { get; set; }
    }
}
