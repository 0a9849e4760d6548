using System;
using System.IO;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Файлы автосохранения открытых документов (папка AutoSave в локальных данных программы).
        /// </summary>
        public static partial class AutoSaveManager
        {
            public static string Folder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Broker", "AutoSave");

            /// <summary>
            /// Акт кассового блока.
            /// </summary>
            public static AutoSaveItem ACT { get; } = new AutoSaveItem("ACT.cb3");

            /// <summary>
            /// Книжка МДП.
            /// </summary>
            public static AutoSaveItem MDP { get; } = new AutoSaveItem("MDP.xd3");
        }
    }
}
