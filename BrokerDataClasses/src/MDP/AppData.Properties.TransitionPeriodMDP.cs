namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            public static partial class TransitionPeriodProperty
            {
                /// <summary>
                /// Наступил переходный период формата книжки МДП 5.0.7 (пункт пропуска, ожидаемое прибытие).
                /// </summary>
                public static bool IsTransitionPeriodDateMDP507 { get; set; }

                /// <summary>
                /// Наступил переход на формат книжки МДП 5.8.0.
                /// </summary>
                public static bool IsTransitionPeriodDateMDP_5_8_0 { get; set; }
            }
        }
    }
}
