namespace BrokerDataClasses
{
    public partial class GoodsGroupInformation
    {
        /// <summary>
        /// Серийные номера товара.
        /// </summary>
        public string SerialNumber { get; set; }
    }
}
