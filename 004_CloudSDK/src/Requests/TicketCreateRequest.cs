/*
 * Holds the fields for a new ticket. Files are referenced by Guid ids rather than carried inline,
 * and DeclarationId may be null when no declaration is linked.
 */
using System;
using Cloud.SDK.Enums;

namespace Cloud.SDK.Requests
{
    public class TicketCreateRequest
    {
        public bool ForSupport { get; set; }
        public string Message { get; set; }
        public Cloud.Dto.DocumentType DocumentType { get; set; }
        public string DocumentNumber { get; set; }
        public Guid? DeclarationId { get; set; }
        public bool IsRelationDocumentExists { get; set; }
        public int Version { get; set; }
        public Guid[] FileIds { get; set; }
    }
}
