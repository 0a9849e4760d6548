/*
 * Changes the message, sender flag and permission of the ticket found by id.
 */
using System;
using Cloud.SDK.Enums;

namespace Cloud.SDK.Requests
{
    public class TicketUpdateRequest
    {
        public Guid Id { get; set; }
        public string Message { get; set; }
        public bool IsSender { get; set; }
        public TicketPermission Permission { get; set; }
    }
}
