using System;
using System.IO;

namespace Broker
{
    /// <summary>
    /// Хранилище раскладок таблиц (колонки, ширины, сортировка) по ключу, обычно полному имени типа источника данных:
    /// по файлу на ключ в папке пользователя.
    /// </summary>
    public static class GridLayoutManager
    {
        private static string GetFileName(string key)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Broker", "GridLayouts");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, key + ".xml");
        }

        /// <summary>
        /// Сохраненная раскладка или null, если ее нет.
        /// </summary>
        public static string GetData(string key)
        {
            string file = GetFileName(key);
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        public static void SetData(string key, string data)
        {
            File.WriteAllText(GetFileName(key), data);
        }

        public static void Remove(string key)
        {
            string file = GetFileName(key);
            if (File.Exists(file))
                File.Delete(file);
        }
    }
}
