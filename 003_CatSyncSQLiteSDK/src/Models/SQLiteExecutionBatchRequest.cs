/*
 * A request to run a batch definition against the database that the connection string names.
 */
using Cat.Sync.SDK.Models;

namespace Cat.Sync.SQLite.SDK.Models
{
    public class SQLiteExecutionBatchRequest : Cat.Sync.SDK.Models.ExecutionBatchRequestBase
    {
        public string BatchDefinition { get; set; }
        public string ConnectionString { get; set; }
    }
}
