namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Настройки форматно-логического контроля.
            /// </summary>
            public static partial class FLKProperty
            {
                /// <summary>
                /// Проверять КДТ вместе с ДТ, в которую она внесена.
                /// </summary>
                public static bool EnabledFLKMergedKDT { get; set; }

                /// <summary>
                /// Проверять КТС вместе с ДТ, в которую она внесена.
                /// </summary>
                public static bool EnabledFLKMergedKTS { get; set; }
            }
        }
    }
}
