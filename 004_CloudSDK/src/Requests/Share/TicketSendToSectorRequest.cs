/*
 * Carries a ticket id, a phone string and an IsWhatsApp flag.
 */
using System;

namespace Cloud.SDK.Requests.Share
{
    public class TicketSendToSectorRequest
    {
        public Guid Id { get; set; }
        public string Phone { get; set; }
        public bool IsWhatsApp { get; set; }
    }
}
