namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            public static partial class DTProperty
            {
                /// <summary>
                /// Антидемпинговые ставки выбираются сразу для всех товаров ДТ (массовый выбор), а не по товару.
                /// </summary>
                public static bool EnableMassAntidumpingSelection { get; set; }
            }
        }
    }
}
