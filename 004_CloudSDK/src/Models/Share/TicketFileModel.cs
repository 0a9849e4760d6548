/*
 * Describes a ticket file by id, name, content type and length.
 */
using System;

namespace Cloud.SDK.Models.Share
{
    public class TicketFileModel
    {
        public Guid Id { get; set; }

        public string FileName { get; set; }
        public string ContentType { get; set; }
        public long Length { get; set; }
    }
}
