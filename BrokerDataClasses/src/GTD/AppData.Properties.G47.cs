namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Настройки графы 47.
            /// </summary>
            public static G47Property G47 { get; } = new G47Property();
        }
    }
}
