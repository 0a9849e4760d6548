namespace BrokerDataClasses
{
    public partial class G24
    {
        /// <summary>
        /// Текст графы: код характера сделки.
        /// </summary>
        public string StringValue
        {
            get { return Code; }
        }
    }
}
