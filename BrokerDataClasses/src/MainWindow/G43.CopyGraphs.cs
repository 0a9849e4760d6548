namespace BrokerDataClasses
{
    public partial class G43
    {
        /// <summary>
        /// Второй код графы 43 (рядом с кодом метода CodePlase).
        /// </summary>
        public string CodeR { get; set; }
    }
}
