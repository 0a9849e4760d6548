/*
 * Returns the Guid of the created ticket.
 */
using System;

namespace Cloud.Dto.v1
{
    public class TicketCreateResponse: BaseResponse
    {
        public Guid Id { get; set; }
    }
}
