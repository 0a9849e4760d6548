/*
 * Owner-bound request setting a three-part registration number together with release and
 * revocation state; ReleaseDate is nullable, while Released is a plain flag.
 */
using System;

namespace Cloud.Dto.v1
{
    public class DeclarationRegisterRequest: BaseOwnerRequest
    {
        public Guid Id { get; set; }
        public string RegNum1 { get; set; }
        public DateTime RegNum2 { get; set; }
        public string RegNum3 { get; set; }
        public bool Released { get; set; }
        public DateTime? ReleaseDate { get; set; }
        public bool Revoked { get; set; }
    }
}
