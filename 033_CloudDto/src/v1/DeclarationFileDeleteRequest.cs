/*
 * Owner-bound request naming a file Guid and its declaration Guid.
 */
using System;

namespace Cloud.Dto.v1
{
    public class DeclarationFileDeleteRequest: BaseOwnerRequest
    {
        public Guid Id { get; set; }
        public Guid DeclarationId { get; set; }
    }
}
