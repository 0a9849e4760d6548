/*
 * Requests declaration headers for a BIN, starting from a row id.
 */
namespace Cloud.Dto.v1
{
    public class DeclarationSyncRequest
    {
        public string BIN { get; set; }
        public long StartRowId { get; set; }
    }
}
