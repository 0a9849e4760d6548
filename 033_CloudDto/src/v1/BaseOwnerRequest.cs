/*
 * Base class for owner-bound requests: the user Guid, the customer number, the workplace,
 * LicenseBIN and OwnerBIN.
 */
using System;

namespace Cloud.Dto.v1
{
    public class BaseOwnerRequest
    {
        public Guid UserId { get; set; }
        public int CustomerId { get; set; }
        public string Workplace { get; set; }
        public string LicenseBIN { get; set; }
        public string OwnerBIN { get; set; }
    }
}
