using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Курсы валют документа.
    /// </summary>
    public partial class CurrencyList
    {
        /// <summary>
        /// Состояние курса евро для сборов.
        /// </summary>
        public CurrencyInfo.RateType EuroSborStatus { get; set; }

        public List<CurrencyListItem> List { get; set; } = new List<CurrencyListItem>();
    }
}
