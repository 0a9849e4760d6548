using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// Заглушка мер нетарифного регулирования (перечня приложения № 1 в репозитории нет): код в него не входит.
    /// </summary>
    public static partial class NonTarifRegulation
    {
        public static bool IsCodeInApp1(string tnved, DateTime date)
        {
            return false;
        }
    }
}
