namespace BrokerDataClasses
{
    public partial class ConditionsProduct
    {
        /// <summary>
        /// Количество продукта переработки в единице измерения.
        /// </summary>
        public Quantity ProcessingGoodsQuantity { get; set; } = new Quantity();
    }
}
