namespace BrokerDataClasses.Transit
{
    public partial class G18
    {
        /// <summary>
        /// Текст графы, как он выводится в отчётах.
        /// </summary>
        public string StringValue { get; set; }
    }
}
