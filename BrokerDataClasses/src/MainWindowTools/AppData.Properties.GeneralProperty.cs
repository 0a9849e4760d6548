namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Общие настройки программы.
            /// </summary>
            public static partial class GeneralProperty
            {
                /// <summary>
                /// Число знаков после запятой в суммах расходов и малых количествах.
                /// </summary>
                public static int DecimalsCosts { get; set; } = 2;
            }
        }
    }
}
