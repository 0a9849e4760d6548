using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// Заглушка ставок специальных, антидемпинговых и компенсационных пошлин (движка в репозитории нет):
    /// ни один код ТН ВЭД под них не подпадает.
    /// </summary>
    public static class TradeRemedyRatesContext
    {
        public static void Load(DateTime date, Guid countryID)
        {
        }

        public static bool Check(string tnved)
        {
            return false;
        }
    }
}
