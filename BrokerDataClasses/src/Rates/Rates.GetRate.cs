// Plain stand-in for the customs-payment engine's rate lookup (its rates and rules are not in the repository): no rate is found.
using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    public static partial class Rates
    {
        /// <summary>
        /// Ставки вида rateType для товара с кодом ТН ВЭД tnved из страны countryCode на дату date
        /// (withPreferences - с учётом преференций). Движка ставок нет: список пуст.
        /// </summary>
        public static List<RateInfo> GetRate(RateType rateType, string tnved, DateTime date, string countryCode, bool withPreferences = true)
        {
            return new List<RateInfo>();
        }
    }
}
