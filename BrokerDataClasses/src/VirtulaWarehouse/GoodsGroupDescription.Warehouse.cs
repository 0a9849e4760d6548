namespace BrokerDataClasses
{
    public partial class GoodsGroupDescription
    {
        /// <summary>
        /// Сведения о товаре, которые редактируются сейчас (ещё не добавлены в List).
        /// </summary>
        public GoodsGroupInformation CurrentRec { get; set; } = new GoodsGroupInformation();
    }
}
