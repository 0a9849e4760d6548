namespace Cloud.SDK.Models.DTS.Main
{
    /// <summary>
    /// Currency and rate of one cost or deduction of the value declaration; the rate is for
    /// CurrencyQuantity units of the currency.
    /// </summary>
    public class CurrencyRateType
    {
        public string CurrencyCode { get; set; }
        public decimal CurrencyRate { get; set; }
        public int CurrencyQuantity { get; set; }
    }
}
