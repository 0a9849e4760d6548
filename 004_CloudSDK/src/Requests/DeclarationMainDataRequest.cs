/*
 * Selects a declaration's main data, and its nullable Version may be omitted.
 */
using System;

namespace Cloud.SDK.Requests
{
    public class DeclarationMainDataRequest
    {
        public Guid DeclarationId { get; set; }
        public int? Version { get; set; }
    }
}
