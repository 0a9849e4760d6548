namespace BrokerDataClasses
{
    public partial class G44
    {
        /// <summary>
        /// Текст графы, как он выводится в отчётах.
        /// </summary>
        public string StringValue { get; set; }
    }
}
