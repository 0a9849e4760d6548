/*
 * A batch request that carries the SQLite connection string.
 */
using Cat.Sync.SDK.Models;

namespace Cat.Sync.SQLite.SDK.Models
{
    public class SQLiteBatchRequest : Cat.Sync.SDK.Models.BatchRequestBase
    {
        public string ConnectionString { get; set; }
    }
}
