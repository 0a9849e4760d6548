/*
 * Lists a document's versions; each header records the version number, workplace, email and
 * creation time of that version.
 */
using System;

namespace Cloud.Dto.v1
{
    public class DocumentVersionsResponse: BaseResponse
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
