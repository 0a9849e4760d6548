/*
 * Collects version text for the about window: the program, the database and its catalogues, the
 * OS, the CLR, SQL Server, and every .dll and .exe next to the entry assembly. The properties stay
 * null and InstalledFiles stays empty until Reload runs. Database values go through Safe, so a
 * failed query leaves an empty string instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace BrokerDataClasses
{
    /// <summary>
    /// Сведения о программе и системе для окна "О программе"; заполняются Reload().
    /// </summary>
    public class ProgramInfo
    {
        public string Version { get; private set; }

        public string DBVersion { get; private set; }

        public string SprVersion { get; private set; }

        public string OSVersion { get; private set; }

        public string CLRVersion { get; private set; }

        public string SQLVersion { get; private set; }

        /// <summary>
        /// Сборки папки программы: "имя  версия".
        /// </summary>
        public List<string> InstalledFiles { get; private set; } = new List<string>();

        public void Reload()
        {
            Version = AppData.VERSION;
            OSVersion = Environment.OSVersion.ToString();
            CLRVersion = Environment.Version.ToString();
            DBVersion = Safe(() => DbProperties.GetValue("DBVersion"));
            SprVersion = Safe(() => Convert.ToString(Scalar("select [dbo].[GetCatalogsVersion]()")));
            SQLVersion = Safe(() => Convert.ToString(Scalar("select @@VERSION")));

            // A new list replaces the old one, so calling Reload again does not pile up entries,
            // while code holding the previous list still sees the old contents.
            InstalledFiles = new List<string>();
            // Falls back to this class's own assembly when there is no entry assembly.
            string dir = Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location ?? typeof(ProgramInfo).Assembly.Location);
            foreach (string file in Directory.GetFiles(dir, "*.*"))
            {
                // The "*.*" search returns every file, so this filter keeps only .dll and .exe;
                // lower-casing makes "APP.EXE" count as well.
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext != ".dll" && ext != ".exe")
                    continue;
                InstalledFiles.Add(Path.GetFileName(file) + "  " + FileVersionInfo.GetVersionInfo(file).FileVersion);
            }
        }

        /// <summary>
        /// Runs on the shared AppData.Connection without opening it.
        /// </summary>
        private static object Scalar(string sql)
        {
            using (SqlCommand cmd = new SqlCommand(sql, AppData.Connection))
            {
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Any exception, or a null result, becomes an empty string, so one failing query does not
        /// stop the rest of Reload.
        /// </summary>
        private static string Safe(Func<string> get)
        {
            try
            {
                return get() ?? string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
