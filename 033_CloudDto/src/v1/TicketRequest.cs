/*
 * Asks for one ticket by its Guid.
 */
using System;

namespace Cloud.Dto.v1
{
    public class TicketRequest
    {
        public Guid Id { get; set; }
    }
}
