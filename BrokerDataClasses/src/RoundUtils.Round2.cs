using System;

namespace BrokerDataClasses
{
    public static partial class RoundUtils
    {
        /// <summary>
        /// Режим итогового округления графы 45 (RoundProperty.TableCostRoundMode).
        /// </summary>
        public const int G45FinalRoundMode = 5;

        /// <summary>
        /// Сумма, округлённая до decimals знаков по настройкам округления: в режиме итогового округления графы 45
        /// и без банковского округления половина - от нуля, иначе - к чётному. date - дата документа (правила
        /// округления на неё), сейчас правила от даты не зависят.
        /// </summary>
        public static decimal Round2(decimal value, int decimals = 2, DateTime? date = null)
        {
            Property.RoundProperty settings = AppData.Properties.RoundProperty;
            bool toEven = settings.UseBankRounding && settings.TableCostRoundMode != G45FinalRoundMode;
            return Math.Round(value, decimals, toEven ? MidpointRounding.ToEven : MidpointRounding.AwayFromZero);
        }
    }
}
