/*
 * Returns the Guid of the created ticket.
 */
using System;

namespace Cloud.SDK.Responses
{
    public class TicketCreateResponse : BaseResponse
    {
        public Guid Id { get; set; }
    }
}
