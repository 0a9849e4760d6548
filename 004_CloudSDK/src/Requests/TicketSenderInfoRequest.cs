/*
 * Carries only the ticket id whose sender info is asked for.
 */
using System;

namespace Cloud.SDK.Requests
{
    public class TicketSenderInfoRequest
    {
        public Guid Id { get; set; }
    }
}
