/*
 * Asks for download URLs for a set of file Guids.
 */
using System;

namespace Cloud.Dto.v1
{
    public class TicketFileDownloadUrlsRequest
    {
        public Guid[] FileIds { get; set; }
    }
}
