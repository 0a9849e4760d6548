namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class AutoSaveManager
        {
            /// <summary>
            /// Заявление (окно заявлений).
            /// </summary>
            public static AutoSaveItem Statement { get; } = new AutoSaveItem("Statement.st3");

            /// <summary>
            /// ДТ для экспресс-грузов (главное окно).
            /// </summary>
            public static AutoSaveItem ExpresDT { get; } = new AutoSaveItem("ExpresDT.xd3");
        }
    }
}
