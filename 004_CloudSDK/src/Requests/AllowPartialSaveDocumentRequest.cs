/*
 * Carries only a document id for the partial-save call.
 */
using System;

namespace Cloud.SDK.Requests
{
    public class AllowPartialSaveDocumentRequest
    {
        public Guid Id { get; set; }
    }
}
