namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            public static partial class InterfaceProperty
            {
                /// <summary>
                /// Имена кнопок панели быстрого доступа ленты через ";".
                /// </summary>
                public static string Toolbar_items { get; set; } = "";
            }
        }
    }
}
