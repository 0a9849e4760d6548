namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Настройки защищённой метки (источник привязок страницы ДТ).
            /// </summary>
            public static ProtectedLabelSettings ProtectedLabelProperty { get; } = new ProtectedLabelSettings();
        }
    }
}
