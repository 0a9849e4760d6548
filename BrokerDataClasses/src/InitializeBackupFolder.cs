using System.IO;
using Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Папка программы для резервных копий базы данных.
    /// </summary>
    public static class InitializeBackupFolder
    {
        /// <summary>
        /// Папка BackUp программы; создаётся, если её нет.
        /// </summary>
        public static string GetBackupDirectory()
        {
            string dir = Path.Combine(FileUtils.GetPath(), "BackUp");
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
