using System;
using System.Collections.Generic;
using System.IO;
using System.Data.SqlClient;
using System.Diagnostics;

namespace ClientDB
{
    /// <summary>
    /// Внутренний класс для работы с файлами, папками, путями, датами
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Получает размер файла
        /// </summary>
        /// <param name="file">Имя файла. Обязателен полный путь до файла</param>
        /// <returns>Размер файла</returns>
        public static long GetFileSize(string file)
        {
            FileInfo f = new FileInfo(file);
            return f.Length;
        }
        /// <summary>
        /// Получает версию файла
        /// </summary>
        /// <param name="file">Имя файла. Обязателен полный путь до файла</param>
        /// <returns>Если у файла нет версии, то возвращает "". Если у файла есть версия, то возвращает версию</returns>
        public static string GetFileVersion(string file)
        {
            string ver = "";

            // Throws for a missing file. Returns the raw FileVersion string, which can carry extra
            // text that CorrectVersion removes.
            ver = FileVersionInfo.GetVersionInfo(file).FileVersion;
            if (ver == null)
                return "";
            else
                return ver;
        }
        /// <summary>
        /// Проверяет путь на наличие обратного слеша в конце. Если обратного слеша нету, то добавляет
        /// </summary>
        /// <param name="path">Путь</param>
        /// <returns>Исправленный путь</returns>
        public static string CheckLastSlash(string path)
        {
            // Null and "" are returned unchanged, so an empty relative path stays "" and still
            // means the root.
            if (path != null &&
                path.Length > 0 &&
                path[path.Length - 1] != '\\')
                return string.Format("{0}\\", path);
            else
                return path;
        }
        /// <summary>
        /// Удаляет последний символ из пути если он обратный слеш
        /// </summary>
        /// <param name="path">Путь</param>
        /// <returns>Исправленный путь</returns>
        public static string DeleteLastSlash(string path)
        {
            if (path != null &&
                path.Length > 0 &&
                path[path.Length - 1] == '\\')
                return path.Remove(path.Length - 1, 1);
            else
                return path;
        }
        /// <summary>
        /// Получает следующую директорию за заданной директорией из path
        /// </summary>
        /// <param name="subPath">Заданная директория</param>
        /// <param name="fullPath">Путь, из которого нужно получить следующую за заданной директорию</param>
        /// <returns>Директория следующая за заданной</returns>
        public static string GetDirectoryName(string subPath, string fullPath)
        {
            string DirecoryName = "";
            subPath = CheckLastSlash(subPath);
            // subPath already has its trailing backslash, so the prefix must match a whole folder.
            if (subPath != null && fullPath != null && fullPath.Length >= subPath.Length &&
                fullPath.Substring(0, subPath.Length) == subPath)
            {
                // Replace removes every occurrence of subPath, not only the leading one. For
                // example, "a\" in "a\b\a\c" leaves "bc".
                fullPath = fullPath.Replace(subPath, "");
                for (int i = 0; i < fullPath.Length; i++)
                {
                    // Stops at the first backslash after position 0. For example, "sub\x.dll"
                    // gives "sub", while "x.dll" gives "", meaning a direct child.
                    if (fullPath[i] == '\\' && i != 0)
                    {
                        DirecoryName = fullPath.Substring(0, i);

                        break;
                    }
                }
            }
            return DirecoryName;
        }
        /// <summary>
        /// Получает относительный путь из полного пути и корневого каталога
        /// </summary>
        /// <param name="path">Полный путь</param>
        /// <param name="rootPath">Корневой каталог</param>
        /// <returns>Относительный путь</returns>
        public static string GetRelativePath(string path, string rootPath)
        {
            // A case-sensitive ordinal prefix test, so a root given in a different letter case
            // gives "".
            if (path != null && path.Length >= rootPath.Length &&
                path.Substring(0, rootPath.Length) == rootPath)
            {
                    return path.Remove(0, rootPath.Length);
            }
            return "";
        }
        /// <summary>
        /// Получает корневую директорию из относительного пути
        /// </summary>
        /// <param name="path">Относительный путь</param>
        /// <returns>Корневая директория</returns>
        public static string GetRootDir(string path)
        {
            string rootDir = "";
            // For example, "bin\x.dll" gives "bin" and "x.dll" gives "".
            if (path != null && path.Length > 0)
            {
                for (int i = 0; i < path.Length; i++)
                {
                    if (path[i] == '\\')
                    {
                        rootDir = path.Substring(0, i);
                        break;
                    }
                }
            }
            return rootDir;
        }
        /// <summary>
        /// Создает директорию для файла
        /// </summary>
        /// <param name="file">Файл</param>
        public static void ForceDirectoryForFile(string file)
        {
            string _dir = Path.GetDirectoryName(file);
            if (!Directory.Exists(_dir))
                Directory.CreateDirectory(_dir);
        }
        /// <summary>
        /// Проверяет состояние подключение к базе данных
        /// </summary>
        /// <param name="connectionString">Строка соединения с базой данных</param>
        /// <returns>true - подключение успешно удалось, false - подключение не удалось</returns>
        public static bool CheckConnection(string connectionString)
        {
            using (SqlConnection cnn = new SqlConnection(connectionString))
            {
                try
                {
                    cnn.Open();
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Исправляет версию (при наличии примечании удаляет)
        /// </summary>
        /// <param name="version">версия</param>
        /// <returns>исправленную версию</returns>
        public static string CorrectVersion(string version)
        {
            // A null version fails on Split, so callers pass "" for an unversioned file.
            if (string.Compare(version, "", false) != 0)
            {
                string[] version2;
                version2 = version.Split(' ');
                if (version2.Length > 1)
                    return version2[0];
            }

            return version;
        }
    }
    /// <summary>
    /// Информация о директории
    /// </summary>
    public struct DirectoryInformation
    {
        public string Name;
        public string FullName;
        public Status Status;
    }
    /// <summary>
    /// Информация о файле
    /// </summary>
    public struct FileInformation
    {
        public string Path;
        public string RelativePath;
        public string Ver;
        /// <summary>
        /// -1 marks a local directory entry instead of a file.
        /// </summary>
        public Int64 Size;
        /// <summary>
        /// Left as DateTime.MinValue in the placeholder entries that stand for a missing side.
        /// </summary>
        public DateTime Date;
        public bool IsSelfUpdate;
    }
}
