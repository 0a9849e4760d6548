/*
 * Carries only the id of the requested ticket.
 */
using System;

namespace Cloud.SDK.Requests
{
    public class TicketRequest
    {
        public Guid Id { get; set; }
    }
}
