namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class AutoSaveManager
        {
            // Автосохранение документов главного окна: декларация и документы при ней.
            public static AutoSaveFileInfo GTD { get; } = new AutoSaveFileInfo("GTD.xd3");

            public static AutoSaveFileInfo KDT { get; } = new AutoSaveFileInfo("KDT.xd3");

            public static AutoSaveFileInfo KDTKTS { get; } = new AutoSaveFileInfo("KDTKTS.xd3");

            public static AutoSaveFileInfo KTS { get; } = new AutoSaveFileInfo("KTS.xd3");

            public static AutoSaveFileInfo DTS { get; } = new AutoSaveFileInfo("DTS.xd3");

            public static AutoSaveFileInfo PGC { get; } = new AutoSaveFileInfo("PGC.xd3");

            /// <summary>
            /// Удаляет файлы автосохранения документов главного окна.
            /// </summary>
            public static void Clear()
            {
                GTD.AutoSaveDelete();
                KDT.AutoSaveDelete();
                KDTKTS.AutoSaveDelete();
                KTS.AutoSaveDelete();
                DTS.AutoSaveDelete();
                PGC.AutoSaveDelete();
            }
        }
    }
}
