namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Настройки интерфейса.
            /// </summary>
            public static partial class InterfaceProperty
            {
                /// <summary>
                /// Размывать окно под открытым поверх него слоем.
                /// </summary>
                public static bool EnableBlurEffect { get; set; } = true;

                /// <summary>
                /// Показывать подсказки клавиш (Alt) на ленте.
                /// </summary>
                public static bool SHOWALTTIP { get; set; } = true;
            }

            /// <summary>
            /// Настройки ДТ.
            /// </summary>
            public static partial class DTProperty
            {
                /// <summary>
                /// Улица и дом адреса до 100 знаков (иначе до 50).
                /// </summary>
                public static bool ExtendStreetHouse { get; set; }
            }
        }
    }
}
