namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            public static partial class DTProperty
            {
                /// <summary>
                /// Показывать на странице ДТ условные цены товара (графа 28).
                /// </summary>
                public static bool DT_G28_uslCost { get; set; }
            }
        }
    }
}
