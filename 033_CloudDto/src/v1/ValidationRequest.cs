/*
 * Owner-bound request to validate a document by its Guid, passing the app version string.
 */
using System;

namespace Cloud.Dto.v1
{
    public class ValidationRequest: BaseOwnerRequest
    {
        public Guid Id { get; set; }
        public string AppVersion { get; set; }
    }
}
