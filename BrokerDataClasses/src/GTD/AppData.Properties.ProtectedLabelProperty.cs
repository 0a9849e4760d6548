namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Настройки защищённой метки.
            /// </summary>
            public static partial class ProtectedLabelProperty
            {
                /// <summary>Код защищённой метки декларанта.</summary>
                public static string ProtectedLabelCode { get; set; }
            }
        }
    }
}
