/*
 * Records one currency payment against a goods number: an amount, a currency code, a rate and a
 * currency quantity.
 */
namespace Cloud.SDK.Models.DTS.Main
{
    public class DTSCurrencyPaymentType
    {
        public int GoodsNumber { get; set; }
        public string PositionsNumber { get; set; }
        public decimal CurrencyAmount { get; set; }
        public string CurrencyCode { get; set; }
        public decimal CurrencyRate { get; set; }
        public int CurrencyQuantity { get; set; }
    }
}
