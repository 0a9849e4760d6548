namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Настройки графы 31.
            /// </summary>
            public static partial class G31Property
            {
                /// <summary>
                /// Описание кода ТН ВЭД в редакторе графы 31 открыто раскрытым.
                /// </summary>
                public static bool G31ExpandDescriptionTnved { get; set; }
            }
        }
    }
}
