/*
 * Extends the base synchronizer options for SQLite and supplies a configuration key string.
 */
using Cat.Sync.SDK;

namespace Cat.Sync.SQLite.SDK
{
    public class SQLiteSynchronizerOptions : SynchronizerOptions
    {
        public const string ConfigurationKey = "Synchronizer:SQLite";
    }
}
