/*
 * An execution result that counts as succeeded whenever ErrorMessage is null or empty.
 */
namespace Cat.Sync.SQLite.SDK.Models
{
    public class SQLiteExecutionBatchResponse : Cat.Sync.SDK.Models.ExecutionBatchResponseBase
    {
        public string ErrorMessage { get; set; }
        public bool IsSucceed => string.IsNullOrEmpty(this.ErrorMessage);
    }
}
