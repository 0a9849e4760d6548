using System;

namespace BrokerDataClasses.DTS2
{
    public partial class DTSout_CUType
    {
        /// <summary>
        /// Валюта ДТС (буквенный код), в которой заявлена таможенная стоимость.
        /// </summary>
        public string CurrencyCode { get; set; }

        /// <summary>
        /// Дата курсов валют ДТС.
        /// </summary>
        public DateTime CurrencyDate { get; set; }

        /// <summary>
        /// Курс доллара США для таможенной стоимости в долларах.
        /// </summary>
        public decimal USDRate { get; set; }
    }
}
