using System;

namespace BrokerDataClasses
{
    public static partial class UIService
    {
        /// <summary>
        /// Показ курсов валют документа (задаёт программа с окнами).
        /// </summary>
        public static Action<CurrencyList> OpenCurrencyListDelegate { get; set; }
    }
}
