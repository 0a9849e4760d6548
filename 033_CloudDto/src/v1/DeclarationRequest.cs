/*
 * Declaration Guid plus a nullable version number.
 */
using System;

namespace Cloud.Dto.v1
{
    public class DeclarationRequest
    {
        public Guid DeclarationId { get; set; }
        public int? Version { get; set; }
    }
}
