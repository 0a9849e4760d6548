namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Настройки электронной копии.
            /// </summary>
            public static class ElCopyProperty
            {
                /// <summary>
                /// Папка, в которую выгружаются электронные копии деклараций.
                /// </summary>
                public static string ElCopyPath { get; set; }
            }
        }
    }
}
