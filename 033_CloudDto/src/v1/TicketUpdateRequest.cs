/*
 * Owner-bound update of a ticket's message, its IsSender flag and its TicketPermission.
 */
using System;

namespace Cloud.Dto.v1
{
    public class TicketUpdateRequest: BaseOwnerRequest
    {
        public Guid Id { get; set; }
        public string Message { get; set; }
        public bool IsSender { get; set; }
        public TicketPermission Permission { get; set; }
    }
}
