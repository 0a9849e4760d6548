/*
 * Returns the DTS save outcome as a SaveStatusEnum on top of Success.
 */
using Cloud.SDK.Enums;

namespace Cloud.SDK.Responses
{
    public class DTSSaveResponse : BaseResponse
    {
        public SaveStatusEnum Status { get; set; }
    }
}
