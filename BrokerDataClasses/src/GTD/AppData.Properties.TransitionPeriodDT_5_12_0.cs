namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            public static partial class TransitionPeriodProperty
            {
                /// <summary>
                /// Наступил переход на формат ДТ 5.12.0 (графы 2, 8, 9 можно брать из графы 14).
                /// </summary>
                public static bool IsTransitionPeriodDateDT_5_12_0 { get; set; }
            }
        }
    }
}
