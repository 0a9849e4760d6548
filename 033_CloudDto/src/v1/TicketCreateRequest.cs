/*
 * Owner-bound request to open a ticket with a message, a linked document given by type and number,
 * an optional declaration Guid, a version and the Guids of attached files.
 */
using System;

namespace Cloud.Dto.v1
{
    public class TicketCreateRequest: BaseOwnerRequest
    {
        public bool ForSupport { get; set; }
        public string Message { get; set; }
        public DocumentType DocumentType { get; set; }
        public string DocumentNumber { get; set; }
        public Guid? DeclarationId { get; set; }
        public bool IsRelationDocumentExists { get; set; }
        public int Version { get; set; }
        public Guid[] FileIds { get; set; }
    }
}
