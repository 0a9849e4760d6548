using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Заглушка движка ставок таможенных платежей: его правил выбора ставки в репозитории нет.
    /// Ставка не находится (null), поэтому проверки актуальности ставки сбора ничего не сообщают.
    /// </summary>
    public static partial class Rates
    {
        /// <summary>
        /// Ставки, подобранные автоматически при расчёте товара.
        /// </summary>
        public static List<RateInfo> list_autorate { get; } = new List<RateInfo>();

        public static RateInfo SelectRate(RateType rateType, int goodyNum, string tnved, DateTime date, Guid currencyID,
            string countryCode, ref int osn, GTDGoody goody, string paymentModeCode = null)
        {
            return null;
        }
    }
}
