/*
 * Selects a declaration by id, and a null Version leaves the version unset.
 */
using System;

namespace Cloud.SDK.Requests
{
    public class DeclarationRequest
    {
        public Guid DeclarationId { get; set; }
        public int? Version { get; set; }
    }
}
