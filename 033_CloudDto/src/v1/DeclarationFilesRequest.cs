/*
 * Asks for a declaration's files at a given version number; it is not owner-bound.
 */
using System;

namespace Cloud.Dto.v1
{
    public class DeclarationFilesRequest
    {
        public Guid DeclarationId { get; set; }
        public int Version { get; set; }
    }
}
