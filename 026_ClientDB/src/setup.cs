using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.IO;

namespace ClientDB
{
    /// <summary>
    /// Функции для работы с обновлением приложений
    /// </summary>
    public class setup
    {
        /// <summary>
        /// The numeric values start at 1, so default(SetupResult) is neither Ok nor NeedRestart.
        /// </summary>
        public enum SetupResult
        {
            /// <summary>
            /// Обновление завершилось. Файлы в локальном хранилище и в базе данных
            /// синхронизированны.
            /// </summary>
            Ok = 1,
            /// <summary>
            /// Обновлено загрузчик. Необходмо перезагрузить загрузчик для дальнейшего
            /// обновления файлов в локальном хранилище и в базе данных
            /// </summary>
            NeedRestart = 2,
            /// <summary>
            /// Установлена новая версия программы: её нужно запустить заново.
            /// </summary>
            NewVersion = 3
        }

        /// <summary>
        /// Обновляет файлы локального хранилища файлами из базы данных.
        /// Для определения расположения локального хранилища используется
        /// путь приложения (<see cref="Application.StartupPath"/>);
        /// Для определения строки соединения с базой данных используется
        /// udl-файл (<see cref="Application.StartupPath"/>/default.udl)
        /// </summary>
        /// <returns></returns>
        public static SetupResult Setup()
        {
            ClientDB clientDB;
            bool needRestart = false;
            // The program folder is both the local store and the location of default.udl.
            string rootPath = Application.StartupPath;
            string udlFile = Application.StartupPath + "\\default.udl";

            if (!File.Exists(udlFile))
                throw new Exception(string.Format("Файл \"{0}\" не найден!", udlFile));
            string connectionString = UDL.GetConnectionString(udlFile);
            clientDB = new ClientDB(rootPath, connectionString);
            clientDB.AnalyseFiles();
            // "" selects every entry except local directory markers; only sMissing and sModify are
            // acted on, and sNotInView files stay in place.
            List<SummaryFileInformation> items = clientDB.GetAllFiles("");
            for (int i = 0; i < items.Count; i++)
            {
                switch (items[i].Status)
                {
                    case Status.sMissing:
                        {
                            string fileDest = string.Format("{0}{1}", Utils.CheckLastSlash(rootPath), items[i].FileDB.RelativePath);
                            // Stored names come from the table and may contain "..", so the
                            // resolved path is checked to stay under the program folder before
                            // anything is written.
                            if (!IsInsideFolder(fileDest, rootPath))
                                throw new Exception(string.Format("Недопустимое имя файла \"{0}\"!", items[i].FileDB.RelativePath));
                            if (!clientDB.CheckOut(items[i].FileDB.RelativePath, fileDest))
                                throw new Exception(string.Format("Невозможно скопировать файл {0}. Возможно у вас нету прав на запись!", fileDest));
                            break;
                        }
                    case Status.sModify:
                        {
                            if (items[i].FileDB.IsSelfUpdate)
                            {
                                // Only one backup is kept per file; an earlier ".~back" is removed
                                // first so that Move does not throw.
                                if (File.Exists(items[i].FileLocal.Path + ".~back"))
                                    File.Delete(items[i].FileLocal.Path + ".~back");
                                if (File.Exists(items[i].FileLocal.Path))
                                {
                                    // A running executable can be renamed but not overwritten, so
                                    // the old file is moved aside and the new copy is written
                                    // under the original name.
                                    File.Move(items[i].FileLocal.Path, items[i].FileLocal.Path + ".~back");
                                    needRestart = true;
                                }
                            }
                            // No containment check is made here, because FileLocal.Path came from
                            // the directory listing of the program folder.
                            if (!clientDB.CheckOut(items[i].FileDB.RelativePath, items[i].FileLocal.Path))
                                throw new Exception(string.Format("Невозможно скопировать файл \"{0}\". Возможно у вас нету прав на запись!", items[i].FileLocal.Path));
                            break;
                        }
                }
            }
            // After all files are processed, any self-update asks the caller to restart the
            // loader.
            if (needRestart)
                return SetupResult.NeedRestart;
            else
                return SetupResult.Ok;
        }

        /// <summary>
        /// Проверяет, что путь находится внутри заданного каталога
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            string fullPath = Path.GetFullPath(path);
            string fullFolder = Utils.CheckLastSlash(Path.GetFullPath(folder));
            // The folder is given a trailing backslash so that a sibling folder sharing the same
            // prefix is not accepted.
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }
    }
}
