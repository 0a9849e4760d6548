namespace BrokerDataClasses
{
    public partial class GoodsGroupDescription
    {
        /// <summary>
        /// Текст графы 31.1 в перечнях товаров: описание товара.
        /// </summary>
        public string StringValue
        {
            get { return GoodsDescription; }
        }
    }
}
