namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Настройки графы 44.
            /// </summary>
            public static partial class G44Property
            {
                /// <summary>
                /// Копировать документы в другие товары и тогда, когда у товара уже есть документ с тем же кодом, номером и датой.
                /// </summary>
                public static bool IsCopyFullyEqualDocumentsToOtherGoodys { get; set; }
            }
        }
    }
}
