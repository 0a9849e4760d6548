using System;

namespace Cloud.Dto.v1
{
    /// <summary>
    /// Currency rates of the declaration plus the fee rate with its date and status.
    /// </summary>
    public class CurrencyListType
    {
        public CurrencyInfoType[] CurrencyInfo { get; set; }
        public string SborCurrencyCode { get; set; }
        public decimal EuroSbor { get; set; }
        public DateTime EuroSborDate { get; set; }
        public CurrencyRateStatus EuroSborStatus { get; set; }
    }
}
