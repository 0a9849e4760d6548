namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Настройки отчётов.
            /// </summary>
            public static partial class ReportsSettingsProperty
            {
                /// <summary>
                /// Выгрузка ДТ в Excel: описание товара в каждой строке, а не только у общего товара списка.
                /// </summary>
                public static bool reportGoodsUnloading { get; set; }
            }
        }
    }
}
