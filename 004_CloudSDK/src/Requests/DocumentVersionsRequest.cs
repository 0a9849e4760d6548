/*
 * Carries only the document id whose versions are listed.
 */
using System;

namespace Cloud.SDK.Requests
{
    public class DocumentVersionsRequest
    {
        public Guid DocumentId { get; set; }
    }
}
