namespace BrokerDataClasses
{
    public partial class G20
    {
        /// <summary>
        /// Текст графы, как он выводится в отчётах.
        /// </summary>
        public string StringValue { get; set; }
    }
}
