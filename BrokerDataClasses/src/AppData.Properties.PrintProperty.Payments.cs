namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            public static partial class PrintProperty
            {
                /// <summary>
                /// Число знаков после запятой ставки рефинансирования при вводе и печати пени в графе 47.
                /// </summary>
                public static int QuntityNullsPrintG47_penirate { get; set; } = 2;
            }
        }
    }
}
