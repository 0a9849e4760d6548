/*
 * Returns one portion of headers with its size and the total count; MaxRowId is a long, matching
 * StartRowId in the request.
 */
namespace Cloud.Dto.v1
{
    public class DeclarationSyncResponse: BaseResponse
    {
        public DeclarationHeader[] Headers { get; set; }
        public int PortionSize { get; set; }
        public int TotalCount { get; set; }
        public long MaxRowId { get; set; }
    }
}
