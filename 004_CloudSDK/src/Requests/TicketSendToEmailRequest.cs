/*
 * Carries a ticket id with the to and from addresses, a person and a phone for the mail.
 */
using System;

namespace Cloud.SDK.Requests
{
    public class TicketSendToEmailRequest
    {
        public Guid Id { get; set; }
        public string EmailTo { get; set; }
        public string EmailFrom { get; set; }
        public string Person { get; set; }
        public string Phone { get; set; }
    }
}
