namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        /// <summary>
        /// Графа 32, подраздел 2 товара.
        /// </summary>
        public string g32_2 { get; set; }
    }
}
