/*
 * Names a declaration's DTS, and a null DTSVersion leaves the version unset.
 */
using System;

namespace Cloud.SDK.Requests
{
    public class DTSRequest
    {
        public Guid DeclarationId { get; set; }
        public int? DTSVersion { get; set; }
    }
}
