/*
 * Updates only the release and revocation fields of a registration, without the number parts.
 */
using System;

namespace Cloud.Dto.v1
{
    public class DeclarationRegisterUpdateRequest: BaseOwnerRequest
    {
        public Guid Id { get; set; }
        public bool Released { get; set; }
        public DateTime? ReleaseDate { get; set; }
        public bool Revoked { get; set; }
    }
}
