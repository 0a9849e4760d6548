/*
 * Owner-bound request naming a ticket Guid and one email address.
 */
using System;

namespace Cloud.Dto.v1
{
    public class TicketSendToBuhRequest: BaseOwnerRequest
    {
        public Guid Id { get; set; }
        public string Email { get; set; }
    }
}
