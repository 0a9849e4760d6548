/*
 * Owner-bound request naming the declaration Guid to recover.
 */
using System;

namespace Cloud.Dto.v1
{
    public class DeclarationRecoveryRequest: BaseOwnerRequest
    {
        public Guid Id { get; set; }
    }
}
