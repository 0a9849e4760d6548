/*
 * Same shape as the file delete request: a file Guid plus a declaration Guid.
 */
using System;

namespace Cloud.Dto.v1
{
    public class DeclarationFileRecoveryRequest: BaseOwnerRequest
    {
        public Guid Id { get; set; }
        public Guid DeclarationId { get; set; }
    }
}
