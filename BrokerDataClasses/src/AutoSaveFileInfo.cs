using System.IO;

namespace BrokerDataClasses
{
    /// <summary>
    /// Файл автосохранения одного вида документа.
    /// </summary>
    public class AutoSaveFileInfo
    {
        private readonly string fName;

        public AutoSaveFileInfo(string name)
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
