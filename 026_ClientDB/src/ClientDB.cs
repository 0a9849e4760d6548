/*
 * Compares a local folder tree with the rows of the sys_files table over one SQL Server
 * connection, which the constructor opens and Dispose closes. AnalyseFiles reads both sides, pairs
 * entries by relative path and fills FFileList with one summary per file. It also adds one entry
 * per local folder that no database path lies under. GetAllFiles, GetFiles and GetDirs only filter
 * that list, so AnalyseFiles must run before them and again after any change. CheckIn writes a
 * local file's version, size, date and bytes into the table, CheckOut writes stored bytes back to
 * disk, and Delete removes a row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;

namespace ClientDB
{
    /// <summary>
    /// Класс для работы с базой данных.
    /// </summary>
    public class ClientDB : IDisposable
    {
        /// <summary>
        /// Scan root with a trailing backslash, e.g. "C:\App\"; every relative path is a full path
        /// with this prefix cut off.
        /// </summary>
        private string FRootPath = "";
        private string FConnectionString = "";
        /// <summary>
        /// One connection shared by every query in the class; it stays open between calls until
        /// Dispose closes it.
        /// </summary>
        private SqlConnection FConnection;
        /// <summary>
        /// Filled only by AnalyseFiles and read by every query method. Where one side is absent,
        /// that side is a FileInformation with RelativePath "", which the comparisons and prefix
        /// tests treat as a placeholder.
        /// </summary>
        public List<SummaryFileInformation> FFileList;

        /// <summary>
        /// Создает экземпляр класса ClientDB
        /// </summary>
        /// <param name="rootPath">Корневой каталог для проверки файлов</param>
        /// <param name="connectionString">Строка соединения с базой данных</param>
        public ClientDB(string rootPath, string connectionString)
        {
            // The trailing backslash lets GetRelativePath cut the prefix cleanly, e.g. root
            // "C:\App" becomes "C:\App\" and "C:\App\bin\a.dll" becomes "bin\a.dll" with no
            // leading slash.
            FRootPath = Utils.CheckLastSlash(rootPath);
            FConnectionString = connectionString;
            FFileList = new List<SummaryFileInformation>();
            FConnection = new SqlConnection(connectionString);
            // An open failure is shown in a message box and not rethrown, so the instance is still
            // returned and later queries run on the connection as it is after the failed Open.
            try
            {
                FConnection.Open();
            }
            catch(Exception e)
            {
                MessageBox.Show(string.Format("Ошибка подключения к базе данных! \n{0}", e.Message));
            }
        }

        #region Helper
        /// <summary>
        /// Проверяет есть ли такой файл в базе данных
        /// </summary>
        /// <param name="file">Файл</param>
        /// <returns>true - файл есть в базе, false - файл отсутствует в базе</returns>
        private bool FileExistDB(string file)
        {
            SqlCommand cmd = new SqlCommand("select FileName from sys_files where FileName = @FileName", FConnection);
            cmd.Parameters.AddWithValue("@FileName", file);
            // ExecuteScalar returns null when no row matches, so any non-null result means at
            // least one row carries that FileName.
            object _res = cmd.ExecuteScalar();
            cmd.Dispose();
            if (_res != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Сравнивает два файла
        /// </summary>
        /// <param name="file1">Информация о файле 1</param>
        /// <param name="file2">Информация о файле 2</param>
        /// <returns>-1 - файл 1 раньше файла 2, 0 - файлы одинаковые, 1 - файл 1 позже файла 2</returns>
        private static int CompareFiles(FileInformation file1, FileInformation file2)
        {
            // An empty RelativePath marks a placeholder side, so a file present on only one side
            // compares as equal. CheckDirModify relies on this so that unpaired files do not mark
            // a folder as modified.
            if (file1.RelativePath == "" || file2.RelativePath == "")
                return 0;

            string ver1 = Utils.CorrectVersion(file1.Ver);
            string ver2 = Utils.CorrectVersion(file2.Ver);

            // A versioned file ranks later than an unversioned one, whatever their dates.
            if (ver1 != "" && ver2 == "") 
                return 1;
            if (ver1 == "" && ver2 != "") 
                return -1;

            // Version compares numerically per component, so "1.10" ranks after "1.9". Text that
            // Version cannot parse makes the constructor throw, and nothing in this method catches
            // it. Equal versions fall through to the date test.
            if (ver1 != "" && ver2 != "")
            {
                Version v1 = new Version(ver1);
                Version v2 = new Version(ver2);

                int comp = v1.CompareTo(v2);
                if (comp != 0)
                    return comp;
            }

            // With no deciding version, the last write dates decide, e.g. both "1.0" with file1 at
            // 10:00 and file2 at 10:05 gives a negative result.
            return file1.Date.CompareTo(file2.Date);
        }

        /// <summary>
        /// Сравнивает два файла
        /// </summary>
        /// <param name="fileDB">Относительный путь до файла в базе</param>
        /// <param name="fileLocal">Полный путь до локального файла</param>
        /// <returns>-1 - файл 1 раньше файла 2, 0 - файлы одинаковые, 1 - файл 1 позже файла 2</returns>
        private int CompareFiles(string fileDB, string fileLocal)
        {
            // A missing local file counts as the database copy being later, so CheckOut goes on to
            // write it.
            if (!File.Exists(fileLocal))
                return 1;
            using (SqlCommand cmd = new SqlCommand("select [ver], [date] from sys_files where FileName=@FileName", FConnection))
            {
                cmd.Parameters.Add("@FileName", System.Data.SqlDbType.NVarChar, 250).Value = fileDB;

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        string verDB = Convert.ToString(reader["ver"]);
                        // Reads the stored version and date of the one named row; only the first
                        // row read is used.
                        DateTime dateDB = Convert.ToDateTime(reader["date"]);
                        string verLocal = Utils.GetFileVersion(fileLocal);
                        // The ToString/ToDateTime round trip drops fractions of a second. CheckIn
                        // stores dates the same way, so an unchanged file compares equal instead
                        // of differing by milliseconds.
                        DateTime dateLocal = Convert.ToDateTime(File.GetLastWriteTime(fileLocal).ToString());
                        string fileName = Utils.GetRelativePath(fileLocal, FRootPath);
                        FileInformation fiDB = new FileInformation() { RelativePath = fileDB, Date = dateDB, Path = "", Size = 0, Ver = verDB };
                        FileInformation fiLocal = new FileInformation() { RelativePath = fileName, Path = fileLocal, Date = dateLocal, Size = 0, Ver = verLocal };
                        // The database side is passed first, so a positive result means the stored
                        // copy is the later one.
                        return CompareFiles(fiDB, fiLocal);
                    }
                }
            }
            // Reached when the table has no row for the name, which reports "equal", so CheckOut
            // returns false for a name absent from the table.
            return 0;
        }
        /// <summary>
        /// Получает с базы данных список всех файлов с их данными
        /// </summary>
        /// <returns>Список файлов</returns>
        private List<FileInformation> GetFilesDB()
        {
            List<FileInformation> files = new List<FileInformation>();
            using (SqlCommand cmd = new SqlCommand("select FileName, ver, size, date,IsSelfUpdate from sys_files", FConnection))
            {
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Database entries have an empty Path, since they have no local location;
                        // FindFileInList therefore matches them only by RelativePath.
                        files.Add(new FileInformation()
                        {
                            RelativePath = Convert.ToString(reader["FileName"]),
                            Ver = Convert.ToString(reader["ver"]),
                            Size = Convert.ToInt64(reader["size"]),
                            Date = Convert.ToDateTime(reader["date"]),
                            Path = "",
                            IsSelfUpdate = Convert.ToBoolean(reader["IsSelfUpdate"])
                        });
                    }
                }
            }
            return files;
        }
        /// <summary>
        /// Получает все файлы в локальном хранилище с их данными
        /// </summary>
        /// <returns>Список файлов</returns>
        private List<FileInformation> GetFilesLocal()
        {
            List<FileInformation> files = new List<FileInformation>();
            DirectoryInfo dir = new DirectoryInfo(FRootPath);
            // Lists every file under the root, all subfolders included.
            FileInfo[] fileList = dir.GetFiles("*.*", SearchOption.AllDirectories);
            foreach (FileInfo f in fileList)
            {
                files.Add(new FileInformation()
                {
                    Path = f.FullName,
                    RelativePath = Utils.GetRelativePath(f.FullName, FRootPath),
                    Ver = Utils.GetFileVersion(f.FullName),
                    Size = f.Length,
                    Date = Convert.ToDateTime(f.LastWriteTime.ToString())
                });
            }
            return files;
        }

        /// <summary>
        /// Находит файл в списке. Поиск идет по полю Path и RelativePath
        /// </summary>
        /// <param name="files">Список файлов</param>
        /// <param name="path">Искомый элемент</param>
        /// <returns>Индекс в списке. Если найденно ничего не найдено, то возвращает -1</returns>
        private static int FindFileInList(List<FileInformation> files, string path)
        {
            // A linear scan that matches either the full Path or the RelativePath and returns the
            // first hit. AnalyseFiles calls it once per entry, so pairing costs local count times
            // database count comparisons.
            for (int i = 0; i < files.Count; i++)
            {
                if (files[i].Path == path ||
                    files[i].RelativePath == path)
                    return i;
            }

            return -1;
        }
        #endregion

        #region Public function
        /// <summary>
        /// Анализирует все файлы в локальном хранилище и базе данных.
        /// Для заполнения свойства <see cref="FFileList"/>, которое будет содержать сводную информацию о всех файлах всех
        /// локального хранилища и базы данных. 
        /// Для получения сводной информации о файлах, необходимо использовать методы GetAllFiles и GetFiles
        /// </summary>
        public void AnalyseFiles()
        {
            // Both lists are read before FFileList is cleared, so if the query or the disk scan
            // throws, the previous summary stays intact.
            List<FileInformation> FilesDB = GetFilesDB();
            List<FileInformation> FilesLocal = GetFilesLocal();
            
            FFileList.Clear();

            // First pass: each local file with no row of the same relative path becomes
            // sNotInView, with a placeholder database side.
            for (int i = 0; i < FilesLocal.Count; i++)
            {
                int index = FindFileInList(FilesDB, FilesLocal[i].RelativePath);
                if (index == -1)
                    FFileList.Add(new SummaryFileInformation(new FileInformation() { Path = "", RelativePath = "", Size = 0, Ver = ""}, FilesLocal[i], Status.sNotInView));
            }

            // Second pass: each database row is paired with its local file, or marked sMissing
            // with a placeholder local side. Together the passes list each file once: local-only
            // files first, then rows in query order.
            for (int i = 0; i < FilesDB.Count; i++)
            {
                int index = FindFileInList(FilesLocal, FilesDB[i].RelativePath);
                if (index > -1)
                {
                    // Any nonzero result counts as sModify, whether the database copy or the local
                    // copy is the later one; the direction is not kept.
                    if (CompareFiles(FilesDB[i], FilesLocal[index]) != 0)
                        FFileList.Add(new SummaryFileInformation(FilesDB[i], FilesLocal[index], Status.sModify));
                    else
                        FFileList.Add(new SummaryFileInformation(FilesDB[i], FilesLocal[index], Status.sUnchanged));
                }
                else
                {
                    FFileList.Add(new SummaryFileInformation(FilesDB[i], new FileInformation() { Path = "", RelativePath = "", Size = 0, Ver = ""}, Status.sMissing));
                }
            }

            // Third pass: every local subfolder, at any depth.
            string[] dirs = Directory.GetDirectories(FRootPath, "*.*", SearchOption.AllDirectories);

            for (int i = 0; i < dirs.Length; i++)
            {
                Status status = Status.sUnchanged;
                // The trailing backslash keeps "bin\" from matching "binaries\x.dll" in the prefix
                // test; e.g. "C:\App\bin" becomes "bin\".
                string relPath = Utils.GetRelativePath(Utils.CheckLastSlash(dirs[i]), FRootPath);
                // DirectoryExistsDB scans FFileList, which by now holds every database row from
                // the second pass. Only folders with no stored file under them are added. Their
                // local side has Size -1 and a RelativePath ending in a backslash, which marks
                // them as folder entries.
                if (!DirectoryExistsDB(relPath))
                {
                    status = Status.sNotInView;
                    FFileList.Add(new SummaryFileInformation(
                        new FileInformation() { Path = "", RelativePath = "", Size = 0, Ver = "" },
                        new FileInformation() { Path = dirs[i], RelativePath = relPath, Size = -1, Ver = "" },
                        status));
                }
            }
        }
        /// <summary>
        /// Получает все файлы из заданного относительного пути
        /// </summary>
        /// <param name="dir">Относительный путь</param>
        /// <returns>Массив файлов</returns>
        public List<SummaryFileInformation> GetAllFiles(string dir)
        {
            List<SummaryFileInformation> files = new List<SummaryFileInformation>();
            for (int i = 0; i < FFileList.Count; i++)
            {
                // An empty dir returns every entry except the folder entries, which are recognised
                // by Size -1.
                if (dir == "")
                {
                    if(FFileList[i].FileLocal.Size != -1)
                        files.Add(FFileList[i]);
                }
                else
                {
                    string fileName = "";
                    // This is a plain prefix test with no backslash added, so any depth matches
                    // and "bin" also matches "binaries\x.dll". The database path is tried first;
                    // its placeholder "" fails the length test for any non-empty dir.
                    if (FFileList[i].FileDB.RelativePath.Length >= dir.Length &&
                        FFileList[i].FileDB.RelativePath.Substring(0, dir.Length) == dir)
                    {
                        fileName = FFileList[i].FileDB.RelativePath;
                    }
                    else if (FFileList[i].FileLocal.RelativePath.Length >= dir.Length &&
                        FFileList[i].FileLocal.Size > -1 &&
                        FFileList[i].FileLocal.RelativePath.Substring(0, dir.Length) == dir)
                    {
                        fileName = FFileList[i].FileLocal.RelativePath;
                    }

                    if (fileName != "")
                    {
                        files.Add(FFileList[i]);
                    }
                }
            }
            return files;
        }
        /// <summary>
        /// Получает заданный набор файлов из заданного относительного пути
        /// </summary>
        /// <param name="path">Относительный путь. Нельзя указывать начальный и конечный обратный слеши. Значение "" получит все файлы корневого каталога; значение "*.*" получит все файлы</param>
        /// <param name="pattern">Расширение искомых файлов</param>
        /// <param name="status">Состояния, статус искомыый файлов</param>
        /// <returns>Массив файлов</returns>
        public List<SummaryFileInformation> GetFiles(string path, string pattern, Status status)
        {
            // Chooses between three modes by path. A folder name gives only the files directly in
            // that folder, "*.*" gives files anywhere, and "" gives only files in the root.
            // pattern is compared with FileInfo.Extension case-insensitively, so it needs the dot,
            // e.g. ".dll". Status sNone means no status filter.
            List<SummaryFileInformation> files = new List<SummaryFileInformation>();
            for (int i = 0; i < FFileList.Count; i++)
            {
                if (path != "" && path != "*.*")
                {
                    // Runs on every iteration, but once path ends in a backslash CheckLastSlash
                    // returns it unchanged.
                    path = Utils.CheckLastSlash(path);

                    string fileName = "";
                    if (FFileList[i].FileDB.RelativePath.Length >= path.Length &&
                        FFileList[i].FileDB.RelativePath.Substring(0, path.Length) == path)
                    {
                        fileName = FFileList[i].FileDB.RelativePath;
                    }
                    else if (FFileList[i].FileLocal.RelativePath.Length >= path.Length &&
                        FFileList[i].FileLocal.RelativePath.Substring(0, path.Length) == path)
                    {
                        fileName = FFileList[i].FileLocal.RelativePath;
                    }

                    // GetDirectoryName returns "" when no backslash follows the prefix, i.e. the
                    // file sits directly in the folder. With path "bin\", "bin\a.dll" is kept and
                    // "bin\x\a.dll" (yielding "x") is skipped.
                    if (fileName != "" && Utils.GetDirectoryName(path, fileName) == "")
                    {
                        // An empty or "*.*" pattern adds the entry at once only with sNone. With
                        // any other status the entry falls through to the extension comparison
                        // below, where only an extension equal to the pattern text matches.
                        if (pattern == null || pattern == "" || pattern == "*.*")
                        {
                            if (status == Status.sNone)
                            {
                                files.Add(FFileList[i]);
                                continue;
                            }
                        }

                        // FileInfo is used only to take the extension from the relative name; the
                        // file does not need to exist at that path.
                        FileInfo fileInfo = new FileInfo(fileName);
                        if (fileInfo.Extension.ToUpper() == pattern.ToUpper())
                            if (status == Status.sNone)
                                files.Add(FFileList[i]);
                            else
                            {
                                if (status == FFileList[i].Status)
                                    files.Add(FFileList[i]);
                            }
                    }
                }
                else if (path == "*.*")
                {
                    string fileName = "";
                    // The database path is preferred and the local path is used for unpaired local
                    // entries. Trim makes a blank path count as empty.
                    if (FFileList[i].FileDB.RelativePath.Trim() != "")
                    { 
                        fileName = FFileList[i].FileDB.RelativePath; 
                    }
                    else if(FFileList[i].FileLocal.RelativePath.Trim() != "")
                    {
                        fileName = FFileList[i].FileLocal.RelativePath; 
                    }

                    if (fileName != "")
                    {
                        // Unlike the other two modes, an empty or "*.*" pattern here applies the
                        // status filter directly.
                        if (pattern == "" || pattern == "*.*")
                        {
                            if (status == Status.sNone)
                                files.Add(FFileList[i]);
                            else
                            {
                                if (status == FFileList[i].Status)
                                    files.Add(FFileList[i]);
                            }
                        }
                        else
                        {
                            FileInfo fileInfo = new FileInfo(fileName);
                            if (fileInfo.Extension.ToUpper() == pattern.ToUpper())
                                if (status == Status.sNone)
                                    files.Add(FFileList[i]);
                                else
                                {
                                    if (status == FFileList[i].Status)
                                        files.Add(FFileList[i]);
                                }
                        }
                    }
                }
                else if (path == "")
                {
                    string fileName = "";
                    // GetRootDir returns "" for a path with no backslash, so only files in the
                    // root pass: "app.exe" is kept, while "bin\a.dll" (root dir "bin") is skipped.
                    if (FFileList[i].FileDB.RelativePath != "" &&
                        Utils.GetRootDir(FFileList[i].FileDB.RelativePath) == "")
                    {
                        fileName = FFileList[i].FileDB.RelativePath;
                    }
                    else if (FFileList[i].FileLocal.RelativePath != "" &&
                        Utils.GetRootDir(FFileList[i].FileLocal.RelativePath) == "")
                    {
                        fileName = FFileList[i].FileLocal.RelativePath;
                    }

                    if (fileName != "")
                    {
                        if (pattern == null || pattern == "" || pattern == "*.*")
                        {
                            if (status == Status.sNone)
                            {
                                files.Add(FFileList[i]);
                                continue;
                            }
                        }

                        FileInfo fileInfo = new FileInfo(fileName);
                        if (fileInfo.Extension.ToUpper() == pattern.ToUpper())
                            if (status == Status.sNone)
                                files.Add(FFileList[i]);
                            else
                            {
                                if (status == FFileList[i].Status)
                                    files.Add(FFileList[i]);
                            }
                    }
                }
            }
            return files;
        }
        /// <summary>
        /// Проверяет есть ли такая директория в базе данных.
        /// Проверка идет только по импортированным из процедуры AnalyseFiles файлам
        /// </summary>
        /// <param name="dir">Относительный путь до директории</param>
        /// <returns>true - есть, false - нету</returns>
        private bool DirectoryExistsDB(string dir)
        {
            // A prefix scan over the database side of FFileList, so it depends on AnalyseFiles
            // having run. Placeholders ("") never match a non-empty dir. An empty dir stays empty
            // through CheckLastSlash and matches any entry.
            dir = Utils.CheckLastSlash(dir);
            for (int i = 0; i < FFileList.Count; i++)
            {
                if (FFileList[i].FileDB.RelativePath.Length >= dir.Length &&
                    FFileList[i].FileDB.RelativePath.Substring(0, dir.Length) == dir)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Проверяет есть ли такая директория в локальном хранилище.
        /// Проверка идет только по импортированным из процедуры AnalyseFiles файлам
        /// </summary>
        /// <param name="dir">Относительный путь до директории</param>
        /// <returns>true - есть, false - нету</returns>
        private bool DirectoryExistsLocal(string dir)
        {
            // The same scan on the local side. The folder entries from AnalyseFiles also match
            // here, since their local path is the folder itself with a trailing backslash.
            dir = Utils.CheckLastSlash(dir);
            for (int i = 0; i < FFileList.Count; i++)
            {
                if (FFileList[i].FileLocal.RelativePath.Length >= dir.Length &&
                    FFileList[i].FileLocal.RelativePath.Substring(0, dir.Length) == dir)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Получает состояние директории
        /// </summary>
        /// <param name="dir">Относительный путь до директории</param>
        /// <returns>Состояние директории</returns>
        private Status GetStatusDir(string dir)
        {
            // The checks run in order. A folder with nothing stored under it is sNotInView. One
            // stored but absent locally is sMissing. Otherwise CheckDirModify decides between
            // sModify and sUnchanged.
            bool BDB = DirectoryExistsDB(dir);
            if (!BDB)
                return Status.sNotInView;
            else
            {
                if (BDB && !DirectoryExistsLocal(dir))
                    return Status.sMissing;
                else if (CheckDirModify(dir))
                    return Status.sModify;
                else
                    return Status.sUnchanged;
            }
        }

        /// <summary>
        /// Проверяет на изменения файлов директории
        /// </summary>
        /// <param name="dir">Относительный путь до директории</param>
        /// <returns>true - есть измененные файлы, false - файлы не измененны</returns>
        private bool CheckDirModify(string dir)
        {
            // GetFiles with a folder path returns only the files directly in dir, unfiltered by
            // status. Placeholder pairs compare equal, so only files present on both sides with a
            // differing version or date count.
            List<SummaryFileInformation> fisDB = GetFiles(dir, "*.*", Status.sNone);
            for (int i = 0; i < fisDB.Count; i++)
            {
                if (CompareFiles(fisDB[i].FileDB, fisDB[i].FileLocal) != 0)
                {
                    return true;
                }
            }
            // Recurses into each child folder until a folder with none is reached. GetDirs itself
            // calls GetStatusDir and therefore CheckDirModify for every child, so deeper folders
            // are checked more than once per top-level call.
            List<DirectoryInformation> dis = GetDirs(dir);
            for (int i = 0; i < dis.Count; i++)
            {
                if (CheckDirModify(dis[i].FullName))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Получает список дочерних директорий из заданной дирректории
        /// </summary>
        /// <param name="path">Относительный путь до директории</param>
        /// <returns>Список директорий</returns>
        public List<DirectoryInformation> GetDirs(string path)
        {
            List<DirectoryInformation> dirs = new List<DirectoryInformation>();
            // Adds the trailing backslash to a non-empty path so the prefix tests match whole
            // folder names.
            if(path != null && path.Trim() != "")
                path = Utils.CheckLastSlash(path);
            for (int i = 0; i < FFileList.Count; i++)
            {
                if (path != "")
                {
                    string fileName = "";
                    if (FFileList[i].FileDB.RelativePath.Length >= path.Length &&
                        FFileList[i].FileDB.RelativePath.Substring(0, path.Length) == path)
                    {
                        fileName = FFileList[i].FileDB.RelativePath;
                    }
                    else if (FFileList[i].FileLocal.RelativePath.Length >= path.Length &&
                        FFileList[i].FileLocal.RelativePath.Substring(0, path.Length) == path)
                    {
                        fileName = FFileList[i].FileLocal.RelativePath;
                    }

                    if (fileName != "")
                    {
                        // Takes the next folder name below path, e.g. path "bin\" and
                        // "bin\x\y\a.dll" give "x" and FullName "bin\x", with no trailing
                        // backslash. Folder entries such as "bin\sub\" give "sub", so local
                        // folders with no files are listed too.
                        string dirName = Utils.GetDirectoryName(path, fileName);
                        if (dirName != "")
                        {
                            string fullName = path + dirName;
                            bool isFound = false;
                            // Deduplicates by FullName with a linear scan, so each child folder
                            // appears once with the status of its first sighting.
                            for (int j = 0; j < dirs.Count; j++)
                            {
                                if (dirs[j].FullName == fullName)
                                {
                                    isFound = true;
                                    break;
                                }
                            }
                            if (!isFound)
                            {
                                Status status = GetStatusDir(fullName);
                                dirs.Add(new DirectoryInformation()
                                {
                                    FullName = fullName,
                                    Name = dirName,
                                    Status = status
                                });
                            }
                        }
                    }
                }
                else
                {
                    // For the root, the first path segment is the top-level folder, e.g.
                    // "bin\x\a.dll" gives "bin". Files in the root give "" and are skipped. Name
                    // and FullName are then the same.
                    string fileName = "";
                    if (FFileList[i].FileDB.RelativePath != "")
                    {
                        fileName = Utils.GetRootDir(FFileList[i].FileDB.RelativePath);
                    }
                    else if (FFileList[i].FileLocal.RelativePath != "")
                    {
                        fileName = Utils.GetRootDir(FFileList[i].FileLocal.RelativePath);
                    }

                    if (fileName != "")
                    {
                        bool isFound = false;
                        for (int j = 0; j < dirs.Count; j++)
                        {
                            if (dirs[j].FullName == fileName)
                            {
                                isFound = true;
                                break;
                            }
                        }
                        if (!isFound)
                        {
                            Status status = GetStatusDir(fileName);
                            dirs.Add(new DirectoryInformation()
                            {
                                FullName = fileName,
                                Name = fileName,
                                Status = status
                            });
                        }
                    }
                }
            }
            return dirs;
        }
        
        /// <summary>
        /// Удаляет файл из базы даных
        /// </summary>
        /// <param name="file">Относительный путь до файла</param>
        /// <returns>true - успешно, false - не успешно</returns>
        public bool Delete(string file)
        {
            // Stays 0 if the command throws, after the error has been shown in a message box.
            int count = 0;
            using (SqlCommand cmd = new SqlCommand("delete from sys_files where FileName=@FileName", FConnection))
            {
                try
                {
                    cmd.Parameters.Add("@FileName", System.Data.SqlDbType.NVarChar, 250).Value = file;
                    count = cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }
            // True only when exactly one row was removed, so a name matching several rows yields
            // false even though they were deleted.
            return count == 1;
        }

        /// <summary>
        /// Отправляет файл в базу данных
        /// </summary>
        /// <param name="file">Относительный путь до файла</param>
        /// <returns>true - успешно, false - не успешно</returns>
        public bool CheckIn(string file)
        {
            // The argument is used as a full local path: its existence is checked, and the
            // relative name is cut from it using the root. A file outside the root gives the
            // relative name "".
            if (!File.Exists(file))
                throw new Exception(string.Format("File not found {0}", file));
            string relativeName = Utils.GetRelativePath(file, FRootPath);
            string q;
            // An update or an insert is chosen by a separate existence query. Neither statement
            // sets IsSelfUpdate.
            if (FileExistDB(relativeName))
            {
                q = "update sys_files set ver=@ver, size=@size, date=@date, data=@data where FileName=@FileName";
            }
            else
            {
                q = "insert into sys_files(FileName, ver, size, date, data) values(@FileName, @ver, @size, @date, @data)";
            }

            string ver = Utils.GetFileVersion(file);
            long fileSize = Utils.GetFileSize(file);
            // Truncated to whole seconds as in CompareFiles, so a later comparison with the same
            // file yields equal dates.
            DateTime fileDate = Convert.ToDateTime(File.GetLastWriteTime(file).ToString());

            int count = 0;
            using (SqlCommand cmd = new SqlCommand(q, FConnection))
            {
                try
                {
                    // The whole file is read into memory and sent as a single Image parameter.
                    Byte[] mydata = File.ReadAllBytes(file);

                    cmd.Parameters.Add("@FileName", System.Data.SqlDbType.NVarChar, 250).Value = relativeName;
                    cmd.Parameters.Add("@ver", System.Data.SqlDbType.NVarChar, 50).Value = ver;
                    cmd.Parameters.Add("@size", System.Data.SqlDbType.BigInt).Value = fileSize;
                    cmd.Parameters.Add("@date", System.Data.SqlDbType.DateTime).Value = fileDate;
                    cmd.Parameters.Add("@data", System.Data.SqlDbType.Image).Value = mydata;
                    count = cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }
            // True only when exactly one row was inserted or updated; an exception leaves count at
            // 0.
            return count == 1;
        }
        /// <summary>
        /// Получает файл из базы данных
        /// </summary>
        /// <param name="fileDB">Относительный путь до файла в базе данных</param>
        /// <param name="fileDest">Полный путь до файла назначения</param>
        /// <returns>true - успешно, false - не успешно</returns>
        public bool CheckOut(string fileDB, string fileDest)
        {
            // Returns false without writing when versions and dates match, or when the name has no
            // row. Any other result overwrites the local file, even when the local copy is the
            // later one.
            if (CompareFiles(fileDB, fileDest) == 0)
                return false;

            using (SqlCommand cmd = new SqlCommand("select date, data from sys_files where FileName=@FileName", FConnection))
            {
                try
                {
                    cmd.Parameters.Add("@FileName", System.Data.SqlDbType.NVarChar, 250).Value = fileDB;
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // The stored date is applied after writing, so the next AnalyseFiles
                            // or CompareFiles sees equal dates for this file.
                            DateTime fileDate = Convert.ToDateTime(reader["date"]);
                            // A NULL data column cannot be cast to byte[]; the exception is caught
                            // below and the method returns false.
                            byte[] mydata = (byte[])reader["data"];
                            
                            // Creates any missing parent folders of the destination first.
                            Utils.ForceDirectoryForFile(fileDest);
                            // FileMode.Create truncates an existing file, so old content never
                            // survives past the new length.
                            using (FileStream fs = new FileStream(fileDest, FileMode.Create))
                            {
                                fs.Write(mydata, 0, mydata.Length);
                            }
                            File.SetLastWriteTime(fileDest, fileDate);
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                    return false;
                }
            }
            // Reached once the query and the write finished without an exception.
            return true;
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Перегружет функцию IDisposable.Dispose(), для закрытия соединения с базой данных.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private bool disposed = false;
        /// <summary>
        /// Закрывает соединение с базой данных
        /// </summary>
        private void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls close the connection only once.
            if (!this.disposed)
            {
                FConnection.Close();
                this.disposed = true;
            }
        }
        #endregion
    }
}
