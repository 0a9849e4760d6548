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
            public static AutoSaveFileInfo ACT { get; } = new AutoSaveFileInfo("ACT.cb3");

            /// <summary>
            /// Книжка МДП.
            /// </summary>
            public static AutoSaveFileInfo MDP { get; } = new AutoSaveFileInfo("MDP.xd3");
        }
    }
}
