using System;
using System.Data.SqlClient;
using System.IO;
using EnvironmentProvider.Base;

namespace GoodsInfo.Helpers
{
    public static class ConnectionHelper
    {
        /// <summary>
        /// Строка подключения SqlClient из udl-файла (путь относительно папки программы),
        /// с именем приложения appName.
        /// </summary>
        public static string GetConnectionStr(string udlFile, string appName)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, udlFile);
            var builder = new SqlConnectionStringBuilder(Udl.GetConnectionString(path));
            if (!string.IsNullOrEmpty(appName))
            {
                builder.ApplicationName = appName;
            }
            return builder.ConnectionString;
        }
    }
}
