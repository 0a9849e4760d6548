namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Порядки полей описания товара (графа 31.1) по кодам ТН ВЭД.
        /// </summary>
        public static TnvedGoodsInfoOrderList TnvedGoodsInfoOrder { get; } = new TnvedGoodsInfoOrderList();
    }
}
