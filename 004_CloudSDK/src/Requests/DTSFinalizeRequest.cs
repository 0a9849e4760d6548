/*
 * Carries only the id of the DTS record to finalize.
 */
using System;

namespace Cloud.SDK.Requests
{
    public class DTSFinalizeRequest
    {
        public Guid Id { get; set; }
    }
}
