/*
 * Carries a document id and an AppVersion string.
 */
using System;

namespace Cloud.SDK.Requests
{
    public class ValidationRequest
    {
        public Guid Id { get; set; }
        public string AppVersion { get; set; }
    }
}
