/*
 * Owner-bound request with a ticket Guid, a phone number and a WhatsApp flag.
 */
using System;

namespace Cloud.Dto.v1
{
    public class TicketSendToSectorRequest: BaseOwnerRequest
    {
        public Guid Id { get; set; }
        public string Phone { get; set; }
        public bool IsWhatsApp { get; set; }
    }
}
