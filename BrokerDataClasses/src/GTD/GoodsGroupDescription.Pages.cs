namespace BrokerDataClasses
{
    public partial class GoodsGroupDescription
    {
        /// <summary>
        /// Текст графы 31.1 в перечнях товаров: описание товара (введённый текст и есть описание).
        /// </summary>
        public string StringValue
        {
            get { return GoodsDescription; }
            set { GoodsDescription = value; }
        }
    }
}
