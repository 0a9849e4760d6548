/*
 * Returns the declaration save outcome as a SaveStatusEnum.
 */
using Cloud.SDK.Enums;

namespace Cloud.SDK.Responses
{
    public class DeclarationSaveResponse : BaseResponse
    {
        public SaveStatusEnum Status { get; set; }
    }
}
