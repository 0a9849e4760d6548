using System;

namespace BrokerDataClasses
{
    public partial class CurrencyRate
    {
        /// <summary>
        /// Курс валюты foreignCode в валюте baseCode: lastRate — последний известный курс (на любую
        /// дату), иначе курс на дату date; null — курса нет.
        /// </summary>
        public static CurrencyInfo GetCurrencyRate(string baseCode, string foreignCode, DateTime date, bool lastRate)
        {
            return lastRate ? GetCurrencyRate(baseCode, foreignCode, true) : GetCurrencyRate(baseCode, foreignCode, date);
        }
    }
}
