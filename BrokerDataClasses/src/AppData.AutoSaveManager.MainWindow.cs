/*
 * Declares autosave slots for the main window's declaration and its attached documents, each with
 * its own .xd3 file name. Clear deletes the files of all six slots.
 */
namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class AutoSaveManager
        {
            // Автосохранение документов главного окна: декларация и документы при ней.
            public static AutoSaveItem GTD { get; } = new AutoSaveItem("GTD.xd3");

            public static AutoSaveItem KDT { get; } = new AutoSaveItem("KDT.xd3");

            public static AutoSaveItem KDTKTS { get; } = new AutoSaveItem("KDTKTS.xd3");

            public static AutoSaveItem KTS { get; } = new AutoSaveItem("KTS.xd3");

            public static AutoSaveItem DTS { get; } = new AutoSaveItem("DTS.xd3");

            public static AutoSaveItem PGC { get; } = new AutoSaveItem("PGC.xd3");

            /// <summary>
            /// Удаляет файлы автосохранения документов главного окна.
            /// </summary>
            public static void Clear()
            {
                // Only the slots declared in this part are cleared. The Statement, ExpresDT, ACT
                // and MDP slots are left alone.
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
