using System;

namespace Cloud.Dto.v1
{
    /// <summary>
    /// Currency rate: Rate is for Base units of the currency on RateDate.
    /// </summary>
    public class CurrencyInfoType
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public decimal Rate { get; set; }
        public int Base { get; set; }
        public DateTime RateDate { get; set; }
        public CurrencyRateStatus Status { get; set; }
    }
}
