namespace BrokerDataClasses
{
    public partial class CurrencyList
    {
        /// <summary>
        /// Код страны по умолчанию для курсов документа (страна национальной валюты).
        /// </summary>
        public string DefaultCountry { get; set; }
    }
}
