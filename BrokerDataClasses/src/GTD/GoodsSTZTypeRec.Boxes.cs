namespace BrokerDataClasses
{
    public partial class GoodsSTZTypeRec
    {
        /// <summary>
        /// Описание товара строки СТЗ.
        /// </summary>
        public GoodsGroupDescription GoodsGroupDescription { get; set; } = new GoodsGroupDescription();
    }
}
