using System;
using System.Collections.Generic;

namespace BrokerDataClasses.Spr
{
    public static partial class sprG47
    {
        /// <summary>
        /// Коды видов платежей, пени по которым считаются в процентах (делением на 360 дней), на дату.
        /// Перечня в репозитории нет - пуст (как peniarray).
        /// </summary>
        public static IList<string> GetPersent(DateTime date)
        {
            return new string[0];
        }
    }
}
