namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Настройки КДТ.
            /// </summary>
            public static Property.KDTProperty KDTProperty { get; } = new Property.KDTProperty();
        }
    }
}
