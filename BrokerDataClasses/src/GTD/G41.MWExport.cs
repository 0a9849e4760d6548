namespace BrokerDataClasses
{
    public partial class G41
    {
        /// <summary>
        /// Количество товара в дополнительной единице измерения.
        /// </summary>
        public decimal? CountValue { get; set; }
    }
}
