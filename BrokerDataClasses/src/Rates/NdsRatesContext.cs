using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Заглушка: пониженные ставки НДС по кодам ТН ВЭД и документам графы 44 задаются таблицами ставок
    /// расчёта платежей, которых в репозитории нет. Ставок не известно: для любого кода ответ "нет ставок",
    /// подпись набора ставок пуста.
    /// </summary>
    public static partial class NdsRatesContext
    {
        private static List<RateInfo> _rates = new List<RateInfo>();

        private static DateTime _loadedDate;

        private static bool _isLoaded;

        /// <summary>
        /// Есть ли для кода ТН ВЭД пониженные ставки НДС на дату.
        /// </summary>
        public static bool HasRatesForTnved(DateTime date, string tnved)
        {
            return false;
        }

        /// <summary>
        /// Подпись ставок, которые дают коду ТН ВЭД документы с этими кодами: наборы с одной подписью дают одну ставку.
        /// </summary>
        public static string GetRatesSignature(DateTime date, string tnved, string[] docCodes)
        {
            return string.Empty;
        }
    }
}
