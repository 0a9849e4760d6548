/*
 * Returns an array of file models alongside the status fields.
 */
namespace Cloud.Dto.v1
{
    public class DeclarationFilesResponse: BaseResponse
    {
        public DeclarationFileModel[] Files { get; set; }
    }
}
