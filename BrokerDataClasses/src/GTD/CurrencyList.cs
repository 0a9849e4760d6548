using System;
using System.Collections.Generic;
using System.ComponentModel;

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

        /// <summary>
        /// Курсы валют документа; окно курсов показывает и правит этот список.
        /// </summary>
        public BindingList<CurrencyInfo> List { get; set; } = new BindingList<CurrencyInfo>();
    }
}
