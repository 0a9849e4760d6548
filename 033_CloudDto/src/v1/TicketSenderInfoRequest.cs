/*
 * Asks for the sender info of one ticket by its Guid.
 */
using System;

namespace Cloud.Dto.v1
{
    public class TicketSenderInfoRequest
    {
        public Guid Id { get; set; }
    }
}
