namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// Валюта графы ДТС-1 (буквенный код) и её курс.
    /// </summary>
    public class DTSCurrencyRate
    {
        public string CurrencyCode { get; set; }

        public decimal Rate { get; set; }
    }
}
