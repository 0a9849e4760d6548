namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Настройки графы 47.
            /// </summary>
            public static partial class G47
            {
                /// <summary>
                /// Графа 47 пересчитывается сама после изменений, от которых зависят платежи.
                /// </summary>
                public static bool AutoCalc { get; set; }
            }
        }
    }
}
