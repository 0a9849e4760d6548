using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// Строка таблицы курсов: курс валюты Currency (буквенный код) на дату Date - Rate за Quantity единиц.
    /// </summary>
    public class CurrencyRateRow
    {
        public string Currency { get; set; }

        public DateTime Date { get; set; }

        public int Quantity { get; set; }

        public decimal Rate { get; set; }
    }
}
