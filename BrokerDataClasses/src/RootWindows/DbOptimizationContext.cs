using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Сведения о сервере и базе для оптимизации базы данных и тексты команд очистки журналов.
    /// </summary>
    public static class DbOptimizationContext
    {
        /// <summary>
        /// Сжатие журнала текущей базы.
        /// </summary>
        public const string clearDbLdfStage =
            "declare @id int = (select top 1 [file_id] from sys.database_files where [type] = 1); " +
            "dbcc shrinkfile(@id, 1);";

        /// <summary>
        /// Сжатие журнала tempdb.
        /// </summary>
        public const string clearTempdbLdfStage =
            "declare @id int = (select top 1 [file_id] from tempdb.sys.database_files where [type] = 1); " +
            "declare @sql nvarchar(200) = N'use tempdb; dbcc shrinkfile(' + cast(@id as nvarchar(10)) + N', 1);'; " +
            "exec(@sql);";

        public static string GetServerEdition()
        {
            return Convert.ToString(Scalar("select cast(SERVERPROPERTY('Edition') as nvarchar(128))"));
        }

        /// <summary>
        /// Размер файлов базы dbName данного типа, Мб.
        /// </summary>
        public static async Task<double> GetDbSizeMb(string dbName, DbFileProperties.DbFileType fileType)
        {
            using (var connection = new SqlConnection(MSSQLUtils.ConnectionString))
            using (var command = new SqlCommand(
                "select isnull(sum(cast([size] as bigint)), 0) * 8 / 1024.0 from sys.master_files where [database_id] = DB_ID(@db) and [type] = @type",
                connection))
            {
                command.Parameters.AddWithValue("@db", dbName);
                command.Parameters.AddWithValue("@type", (int)fileType);
                await connection.OpenAsync().ConfigureAwait(false);
                return Convert.ToDouble(await command.ExecuteScalarAsync().ConfigureAwait(false));
            }
        }

        /// <summary>
        /// Память, занятая процессом SQL Server, Мб (нужно право VIEW SERVER STATE, иначе ошибка 300).
        /// </summary>
        public static double GetSqlServerRamConsumption()
        {
            return Convert.ToDouble(Scalar("select physical_memory_in_use_kb / 1024.0 from sys.dm_os_process_memory"));
        }

        private static object Scalar(string sql)
        {
            using (var command = new SqlCommand(sql, AppData.Connection))
            {
                return command.ExecuteScalar();
            }
        }
    }
}
