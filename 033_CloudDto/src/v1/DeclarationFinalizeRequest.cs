/*
 * Owner-bound request carrying only the declaration Guid.
 */
using System;

namespace Cloud.Dto.v1
{
    public class DeclarationFinalizeRequest: BaseOwnerRequest
    {
        public Guid DeclarationId { get; set; }
    }
}
