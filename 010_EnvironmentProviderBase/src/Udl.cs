/*
 * Reads an OLE DB .udl file and rebuilds its settings as a SQL-style connection string. As a side
 * effect it stores the database name and a server-only connection string in static fields shared
 * by all callers. Any failure is rethrown as one generic exception, with the original cause as its
 * inner exception.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace EnvironmentProvider.Base
{
    public class Udl
    {
        /// <summary>
        /// Holds the "initial catalog" value from the most recent successful parse.
        /// </summary>
        public static string DbName = "";
        /// <summary>
        /// Holds the built string without its database part, for example "server=srv;" when the
        /// built string is "server=srv;database=db;".
        /// </summary>
        public static string ServerConnectionString = "";
        
        public static string GetConnectionString(string udlFile)
        {
            try
            {
                string outStr = "";
                if (!File.Exists(udlFile))
                {
                    throw new FileNotFoundException(string.Format(
                        "Не удалось найти файл подключения к базе: {0}",
                        udlFile));
                }
                string[] fileStrs = File.ReadAllLines(udlFile);
                Dictionary<string, string> settDict = new Dictionary<string, string>();
                string buff = "";
                // Only the file's third line is parsed, so a file with fewer than three lines
                // fails here. Each ';' or the line's last character closes one "key=value" pair.
                for (int i = 0; i < fileStrs[2].Length; i++)
                {
                    if (fileStrs[2][i] == ';' ||
                        (fileStrs[2].Length - 1) == i)
                    {
                        buff += fileStrs[2][i];
                        string[] tmpSett = buff.Split('=');
                        // A value that contains '=' splits into more than two parts and is
                        // rejected.
                        if (tmpSett.Length != 2)
                        {
                            throw new Exception("Неправильный формат udl-файла.");
                        }
                        if ((tmpSett[1].Length > 0) &&
                            (tmpSett[1][tmpSett[1].Length - 1] == ';'))
                        {
                            tmpSett[1] = tmpSett[1]
                                .Remove(tmpSett[1].Length - 1, 1);
                        }
                        // Keys are lower-cased but not trimmed, so a space after ';' keeps a key
                        // from matching below. A repeated key makes Add throw.
                        settDict.Add(tmpSett[0].ToLower(), tmpSett[1]);
                        buff = "";
                    }
                    else
                    {
                        buff += fileStrs[2][i];
                    }
                }
                if (settDict.ContainsKey("data source"))
                {
                    outStr = "server=" + settDict["data source"] + ";";
                }
                if (settDict.ContainsKey("initial catalog"))
                {
                    outStr += "database=" + settDict["initial catalog"] + ";";
                }
                if (settDict.ContainsKey("integrated security"))
                {
                    outStr += "integrated security=" + settDict["integrated security"] + ";";
                }
                if (settDict.ContainsKey("user id"))
                {
                    outStr += "user id=" + settDict["user id"] + ";";
                }
                if (settDict.ContainsKey("password"))
                {
                    outStr += "password=" + settDict["password"] + ";";
                }

                // A file with no "initial catalog" throws here, after the string was built but
                // before either static field is set.
                DbName = settDict["initial catalog"];
                ServerConnectionString = outStr.Replace("database=" + DbName + ";", "");

                return outStr;
            }
            catch (Exception ex)
            {
                throw new Exception(
                    "Не удалось считать файл UDL, возможно он поврежден или отсутствует",
                    ex);
            }
        }
    }
}
