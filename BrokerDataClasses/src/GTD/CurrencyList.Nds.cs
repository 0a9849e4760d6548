namespace BrokerDataClasses
{
    public partial class CurrencyList
    {
        /// <summary>
        /// Код страны национальной валюты курсов ("398" - Казахстан).
        /// </summary>
        public string DefaultCountry { get; set; }
    }
}
