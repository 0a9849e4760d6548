/*
 * Owner-bound request naming the declaration whose registration is cancelled.
 */
using System;

namespace Cloud.Dto.v1
{
    public class DeclarationRegisterCancelRequest: BaseOwnerRequest
    {
        public Guid Id { get; set; }
    }
}
