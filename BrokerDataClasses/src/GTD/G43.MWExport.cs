namespace BrokerDataClasses
{
    public partial class G43
    {
        /// <summary>
        /// Текст графы, как он выводится в отчётах.
        /// </summary>
        public string StringValue { get; set; }
    }
}
