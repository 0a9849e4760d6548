using System;

namespace BrokerDataClasses
{
    public partial class CurrencyRate
    {
        /// <summary>
        /// Идёт долгая операция с курсами (загрузка в фоне), окна не ждут её результата.
        /// </summary>
        public static bool IsLongOperation { get; set; }

        /// <summary>
        /// Разрешено автоматическое обновление справочника валют.
        /// </summary>
        public static bool AllowNewCurrencySpr_autoUpadate { get; set; }

        /// <summary>
        /// Курс валюты foreignCode в валюте baseCode: lastRate — последний известный курс (на любую
        /// дату, и установленный вперёд), иначе курс на сегодня; null — курса нет.
        /// </summary>
        public static CurrencyInfo GetCurrencyRate(string baseCode, string foreignCode, bool lastRate)
        {
            return GetCurrencyRate(baseCode, foreignCode, lastRate ? new DateTime(9000, 1, 1) : DateTime.Today);
        }
    }
}
