/*
 * Wraps a declaration with a correlation id, from and to versions and a finalize flag, in the same
 * shape as DTSSaveRequest.
 */
using System;
using Cloud.SDK.Models.Declaration;

namespace Cloud.SDK.Requests
{
    public class DeclarationSaveRequest
    {
        public Guid CorrelationId { get; set; }
        public DeclarationType Declaration { get; set; }
        public int VersionFrom { get; set; }
        public int VersionTo { get; set; }
        public bool Finalize { get; set; }
    }
}
