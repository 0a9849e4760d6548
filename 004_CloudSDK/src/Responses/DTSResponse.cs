/*
 * Returns a DTS record together with its version number.
 */
using Cloud.SDK.Models.DTS;

namespace Cloud.SDK.Responses
{
    public class DTSResponse : BaseResponse
    {
        public DTSType DTS { get; set; }
        public int Version { get; set; }
    }
}
