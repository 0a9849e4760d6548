/*
 * Owner-bound save request carrying the declaration model (aliased as DeclarationModel), a from
 * and to version range, a finalize flag and the save action kind.
 */
using System;
using DeclarationModel = Cloud.Dto.v1.DeclarationType;

namespace Cloud.Dto.v1
{
    public class DeclarationSaveRequest: BaseOwnerRequest
    {
        public Guid CorrelationId { get; set; }
        public DeclarationModel Declaration { get; set; }
        public int VersionFrom { get; set; }
        public int VersionTo { get; set; }
        public bool Finalize { get; set; }
        public DeclarationSaveAction Action { get; set; }
    }
}
