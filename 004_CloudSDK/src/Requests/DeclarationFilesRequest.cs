/*
 * Asks for a declaration's files at one non-nullable int version.
 */
using System;

namespace Cloud.SDK.Requests
{
    public class DeclarationFilesRequest
    {
        public Guid DeclarationId { get; set; }
        public int Version { get; set; }
    }
}
