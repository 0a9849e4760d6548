namespace BrokerDataClasses
{
    public partial class GBItem
    {
        /// <summary>
        /// Сумма, уплаченная по строке ранее (по предыдущей декларации).
        /// </summary>
        public decimal PreviousAmount { get; set; }
    }
}
