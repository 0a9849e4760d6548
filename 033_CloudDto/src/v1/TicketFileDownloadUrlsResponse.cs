/*
 * Returns TicketFileUrl entries, each pairing a file Guid with a URL and an Exists flag.
 */
namespace Cloud.Dto.v1
{
    public class TicketFileDownloadUrlsResponse: BaseResponse
    {
        public TicketFileUrl[] FileUrls { get; set; }
    }
}
