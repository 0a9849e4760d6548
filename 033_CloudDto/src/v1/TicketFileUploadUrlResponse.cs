/*
 * Returns a file Guid and the URL to upload it to.
 */
using System;

namespace Cloud.Dto.v1
{
    public class TicketFileUploadUrlResponse: BaseResponse
    {
        public Guid Id { get; set; }
        public string Url { get; set; }
    }
}
