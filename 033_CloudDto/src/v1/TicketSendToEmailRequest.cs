/*
 * Owner-bound request to send a ticket by its Guid, with recipient and sender emails, a person and
 * a phone.
 */
using System;

namespace Cloud.Dto.v1
{
    public class TicketSendToEmailRequest: BaseOwnerRequest
    {
        public Guid Id { get; set; }
        public string EmailTo { get; set; }
        public string EmailFrom { get; set; }
        public string Person { get; set; }
        public string Phone { get; set; }
    }
}
