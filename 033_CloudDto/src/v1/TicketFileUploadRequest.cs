/*
 * Describes a file to upload: its name, content type, length as a long and a SHA256 string.
 */
namespace Cloud.Dto.v1
{
    public class TicketFileUploadRequest
    {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public long Length { get; set; }
        public string SHA256 { get; set; }
    }
}
