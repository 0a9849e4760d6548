using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Курс валюты документа за одну единицу.
    /// </summary>
    public partial class CurrencyListItem
    {
        public string Code { get; set; }

        public decimal RateForEd { get; set; }

        /// <summary>
        /// Курс за Base единиц валюты.
        /// </summary>
        public decimal Rate { get; set; }

        public decimal Base { get; set; }
    }
}
