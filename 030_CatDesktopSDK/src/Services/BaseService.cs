using Microsoft.Data.Sqlite;

namespace Cat.Desktop.SDK.Services
{
    public abstract class BaseService
    {
        /// <summary>
        /// Connection string to the catalog file dataSource opened in the given mode.
        /// </summary>
        public static string GetConnectionString(string dataSource, SqliteOpenMode mode)
        {
            return new SqliteConnectionStringBuilder
            {
                DataSource = dataSource,
                Mode = mode
            }.ToString();
        }
    }
}
