namespace BrokerDataClasses
{
    public partial class CurrencyInfo
    {
        /// <summary>
        /// Наименование (код) валюты курса.
        /// </summary>
        public string NameCurrency { get; set; }
    }
}
