/*
 * Request body holding only the Guid of a document.
 */
using System;

namespace Cloud.Dto.v1
{
    public class AllowPartialSaveDocumentRequest
    {
        public Guid Id { get; set; }
    }
}
