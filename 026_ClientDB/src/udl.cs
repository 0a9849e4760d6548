/*
 * Builds a SqlClient connection string from a udl file by parsing only its third line as
 * semicolon-separated key=value pairs. Keys are lower-cased, and only five keys are carried over,
 * with data source renamed to server and initial catalog to database. A file without exactly three
 * lines, or a pair without exactly one "=", throws; an empty third line yields "".
 */
using System;
using System.Collections.Generic;

using System.IO;

namespace ClientDB
{
    /// <summary>
    /// Функции для работы udl-файлом
    /// </summary>
    public class UDL
    {
        /// <summary>
        /// Возвращает строку соединения с базой данных
        /// </summary>
        /// <param name="udlFile">Имя udl-файла, для получения строки соединения</param>
        /// <returns>Строка соединения с базой данных</returns>
        public static string GetConnectionString(string udlFile)
        {
            string connectionString = "";
            string[] lines = File.ReadAllLines(udlFile);
            // Only the third line is parsed; the first two are not examined.
            if (lines.Length != 3)
                throw new Exception("Неправильный формат udl-файла. Кол-во строк в файле на равняется трем.");
            if (lines[2] != "")
            {
                Dictionary<string, string> udlConfig = new Dictionary<string, string>();
                string str = "";
                for (int i = 0; i < lines[2].Length; i++)
                {
                    // A pair ends at ";" or at the last character, which is appended first. "Data
                    // Source=srv;Initial Catalog=db" splits into "Data Source=srv;" and "Initial
                    // Catalog=db".
                    if (lines[2][i] == ';' || lines[2].Length - 1 == i)
                    {
                        str += lines[2][i].ToString();
                        // A value containing "=" gives more than two parts and throws.
                        string[] splitStr = str.Split('=');
                        if (splitStr.Length != 2)
                            throw new Exception("Неправильный формат udl-файла.");
                        // Removes the ";" kept by the append above.
                        if (splitStr[1].Length > 0 &&
                            splitStr[1][splitStr[1].Length - 1] == ';')
                            splitStr[1] = splitStr[1].Remove(splitStr[1].Length - 1, 1);
                        // Keys are not trimmed, so a space after ";" stays part of the key and the
                        // lookups below miss it. A repeated key makes Dictionary.Add throw.
                        udlConfig.Add(splitStr[0].ToLower(), splitStr[1]);
                        str = "";
                        continue;
                    }
                    str += lines[2][i].ToString();
                }

                if (udlConfig.ContainsKey("data source"))
                    connectionString = "server=" + udlConfig["data source"] + ";";
                if (udlConfig.ContainsKey("initial catalog"))
                    connectionString += "database=" + udlConfig["initial catalog"] + ";";
                if (udlConfig.ContainsKey("integrated security"))
                    connectionString += "integrated security=" + udlConfig["integrated security"] + ";";
                if (udlConfig.ContainsKey("user id"))
                    connectionString += "user id=" + udlConfig["user id"] + ";";
                if (udlConfig.ContainsKey("password"))
                    connectionString += "password=" + udlConfig["password"] + ";";
            }
            return connectionString;
        }
    }
}
