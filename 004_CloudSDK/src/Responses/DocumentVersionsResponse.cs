/*
 * Lists version headers of a document, each with id, version, workplace, email and creation date,
 * but no per-object detail.
 */
using System;

namespace Cloud.SDK.Responses
{
    public class DocumentVersionsResponse : BaseResponse
    {
        public DocumentVersionHeader[] Versions { get; set; }
    }

    public class DocumentVersionHeader
    {
        public Guid Id { get; set; }
        public int Version { get; set; }
        public string Workplace { get; set; }
        public string Email { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
