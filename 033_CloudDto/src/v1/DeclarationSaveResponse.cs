/*
 * Returns a SaveStatus alongside the status fields.
 */
namespace Cloud.Dto.v1
{
    public class DeclarationSaveResponse: BaseResponse
    {
        public SaveStatus Status { get; set; }
    }
}
