/*
 * Creates the SQLite indexes on Rates.GroupeCode and MNRDocsTnvedCode.GroupCode, at most once per
 * data source for the life of the process. A null or empty data source is ignored. Success is
 * recorded in a shared concurrent dictionary, so later calls return at once. A failure only
 * records its UTC time: calls within the next sixty seconds skip the database, and the first call
 * after that tries again.
 */
using Cat.Desktop.SDK.Services;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Concurrent;
using System.Data.Common;

namespace Cat.Desktop.SDK.Helpers
{
    internal static class ImageIndexes
    {
        /// <summary>
        /// Data sources whose indexes were created; entries are only ever added, so success is
        /// remembered until the process ends.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> _ensured = new ConcurrentDictionary<string, bool>();
        /// <summary>
        /// UTC time of the last failed attempt per data source; the entry is removed once an
        /// attempt succeeds.
        /// </summary>
        private static readonly ConcurrentDictionary<string, DateTime> _lastFailedAttemptUtc = new ConcurrentDictionary<string, DateTime>();
        private static readonly TimeSpan RetryInterval = TimeSpan.FromSeconds(60);

        public static void Ensure(string dataSource)
        {
            if (string.IsNullOrEmpty(dataSource)) return;
            // Two threads can both pass this check and run the statements together; IF NOT EXISTS
            // makes the second run a no-op.
            if (_ensured.ContainsKey(dataSource)) return;

            // не трогаем БД чаще чем раз в минуту; не кэшируем неуспех — отказ может быть временным во время sync
            if (_lastFailedAttemptUtc.TryGetValue(dataSource, out var last) && DateTime.UtcNow - last < RetryInterval)
                return;

            try
            {
                // Opened ReadWrite because CREATE INDEX changes the schema.
                using (var cx = new SqliteConnection(BaseService.GetConnectionString(dataSource, SqliteOpenMode.ReadWrite)))
                {
                    cx.Open();
                    using (var cmd = cx.CreateCommand())
                    {
                        // Both statements go in one command; if the first throws, the second does
                        // not run and the whole call counts as a failure.
                        cmd.CommandText = @"
                            CREATE INDEX IF NOT EXISTS IX_Rates_GroupeCode ON Rates(GroupeCode);
                            CREATE INDEX IF NOT EXISTS IX_MNRDocsTnvedCode_GroupCode ON MNRDocsTnvedCode(GroupCode);";
                        cmd.ExecuteNonQuery();
                    }
                }
                _ensured.TryAdd(dataSource, true);
                _lastFailedAttemptUtc.TryRemove(dataSource, out _);
            }
            catch
            {
                // запоминаем время неудачи: следующая попытка — не раньше чем через RetryInterval
                _lastFailedAttemptUtc[dataSource] = DateTime.UtcNow;
            }
        }
    }
}
