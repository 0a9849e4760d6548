namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Настройки сохранения документов.
            /// </summary>
            public static partial class SaveProperty
            {
                /// <summary>
                /// Папка резервных копий документов.
                /// </summary>
                public static string PathToReservCopy { get; set; }
            }
        }
    }
}
