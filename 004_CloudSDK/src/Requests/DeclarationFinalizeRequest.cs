/*
 * Carries only the id of the declaration to finalize.
 */
using System;

namespace Cloud.SDK.Requests
{
    public class DeclarationFinalizeRequest
    {
        public Guid DeclarationId { get; set; }
    }
}
