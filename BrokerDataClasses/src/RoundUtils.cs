using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// Округление сумм.
    /// </summary>
    public static partial class RoundUtils
    {
        /// <summary>
        /// Значение, округлённое до числа знаков режима mode; половина - от нуля.
        /// </summary>
        public static decimal Round(decimal value, RoundMode mode)
        {
            return Math.Round(value, (int)mode, MidpointRounding.AwayFromZero);
        }
    }
}
