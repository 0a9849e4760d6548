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

                /// <summary>
                /// Коды документов, которые копируются в графу 44 из предшествующих ДТ (через запятую или пробел).
                /// </summary>
                public static string G44_CodesToCopy { get; set; }
            }
        }
    }
}
