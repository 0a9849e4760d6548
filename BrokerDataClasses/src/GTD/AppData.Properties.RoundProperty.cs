namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Настройки округления таблицы стоимостей и ДТС.
            /// </summary>
            public static Property.RoundProperty RoundProperty { get; } = new Property.RoundProperty();
        }
    }
}
