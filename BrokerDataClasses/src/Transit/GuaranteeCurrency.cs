namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Валюта суммы обеспечения (графа 52 ТД по решению 2).
    /// </summary>
    public partial class GuaranteeCurrency
    {
        /// <summary>Буквенный код валюты.</summary>
        public string CurrencyCode { get; set; }

        public string Name { get; set; }
    }
}
