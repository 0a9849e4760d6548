namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Графа 6: количество мест.
        /// </summary>
        public string g6 { get; set; }

        /// <summary>
        /// Графа B: подробности подсчёта платежей.
        /// </summary>
        public GB gB { get; set; } = new GB();
    }
}
