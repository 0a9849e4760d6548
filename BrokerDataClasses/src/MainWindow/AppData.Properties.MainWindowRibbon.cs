namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// The user works in an organization of the program's maker (its extra messages are shown).
        /// </summary>
        public static bool IsSectorOgranization { get; set; }

        public static partial class Properties
        {
            public static partial class TransitionPeriodProperty
            {
                /// <summary>
                /// Наступил переход на формат ДТ 5.8.0 (автозаполнение по окну).
                /// </summary>
                public static bool IsTransitionPeriodDateDT_5_8_0 { get; set; }
            }

            public static partial class KtsProperty
            {
                /// <summary>
                /// Скрыть кнопку КТС, пока у ДТ нет КТС.
                /// </summary>
                public static bool Hide_KTS { get; set; }
            }
        }
    }
}
