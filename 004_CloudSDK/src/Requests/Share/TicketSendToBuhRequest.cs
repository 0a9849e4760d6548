/*
 * Carries a ticket id and the email address to send it to.
 */
using System;

namespace Cloud.SDK.Requests.Share
{
    public class TicketSendToBuhRequest
    {
        public Guid Id { get; set; }
        public string Email { get; set; }
    }
}
