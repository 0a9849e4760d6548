/*
 * Asks for the version list of one document by its Guid.
 */
using System;

namespace Cloud.Dto.v1
{
    public class DocumentVersionsRequest
    {
        public Guid DocumentId { get; set; }
    }
}
