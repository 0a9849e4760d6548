/*
 * Owner-bound request naming the declaration Guid to delete.
 */
using System;

namespace Cloud.Dto.v1
{
    public class DeclarationDeleteRequest: BaseOwnerRequest
    {
        public Guid Id { get; set; }
    }
}
