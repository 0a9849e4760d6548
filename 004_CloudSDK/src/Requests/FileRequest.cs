/*
 * Carries only the id of the requested file.
 */
using System;

namespace Cloud.SDK.Requests
{
    public class FileRequest
    {
        public Guid Id { get; set; }
    }
}
