/*
 * Builds the path of one document kind's autosave file from AppData.AutoSaveManager.Folder,
 * reading the folder on every access. It checks whether that file exists and deletes it only when
 * it does.
 */
using System.IO;

namespace BrokerDataClasses
{
    /// <summary>
    /// Файл автосохранения одного вида документа.
    /// </summary>
    public class AutoSaveItem
    {
        private readonly string fName;

        public AutoSaveItem(string name)
        {
            fName = name;
        }

        public string AutoSaveFile
        {
            get { return Path.Combine(AppData.AutoSaveManager.Folder, fName); }
        }

        public bool AutoSaveExist()
        {
            return File.Exists(AutoSaveFile);
        }

        public void AutoSaveDelete()
        {
            if (AutoSaveExist())
            {
                File.Delete(AutoSaveFile);
            }
        }
    }
}
