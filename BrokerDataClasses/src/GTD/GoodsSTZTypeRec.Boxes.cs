namespace BrokerDataClasses
{
    public partial class GoodsSTZTypeRec
    {
        /// <summary>
        /// Описание товара строки СТЗ.
        /// </summary>
        public GoodsGroupDescription GoodsGroupDescription { get; set; } = new GoodsGroupDescription();

        /// <summary>
        /// Количество товара строки СТЗ в дополнительной единице измерения.
        /// </summary>
        public GoodsQuantity SupplementaryQuantity { get; set; } = new GoodsQuantity();
    }
}
