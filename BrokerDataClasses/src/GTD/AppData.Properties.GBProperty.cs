namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Настройки графы B.
            /// </summary>
            public static Property.GBProperty GBProperty { get; } = new Property.GBProperty();
        }
    }
}
