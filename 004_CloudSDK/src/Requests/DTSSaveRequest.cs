/*
 * Wraps a DTS record with a correlation id, a from and to version pair and a finalize flag.
 */
using System;
using Cloud.SDK.Models.DTS;

namespace Cloud.SDK.Requests
{
    public class DTSSaveRequest
    {
        public Guid CorrelationId { get; set; }
        public DTSType DTS { get; set; }
        public int VersionFrom { get; set; }
        public int VersionTo { get; set; }
        public bool Finalize { get; set; }
    }
}
