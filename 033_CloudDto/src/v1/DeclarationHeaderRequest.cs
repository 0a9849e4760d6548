/*
 * Request holding just the Guid of a declaration header.
 */
using System;

namespace Cloud.Dto.v1
{
    public class DeclarationHeaderRequest
    {
        public Guid Id { get; set; }
    }
}
