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

            /// <summary>
            /// Код защищённой метки в хранилище настроек (PropertyIdentifier.ProtectedLabelCode): он же
            /// код ProtectedLabelProperty.
            /// </summary>
            public static partial class ProtectedLabelStore
            {
                public static string ProtectedLabelCode
                {
                    get { return ProtectedLabelProperty.ProtectedLabelCode; }
                    set { ProtectedLabelProperty.ProtectedLabelCode = value; }
                }
            }
        }
    }
}
