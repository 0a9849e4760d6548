namespace BrokerDataClasses.DTS2
{
    public partial class GoodsCustomsCostType
    {
        /// <summary>
        /// Код товара по ТН ВЭД.
        /// </summary>
        public string GoodsTNVEDCode { get; set; }
    }
}
