/*
 * Returns the saved file's model in Data.
 */
namespace Cloud.Dto.v1
{
    public class DeclarationSaveFileResponse: BaseResponse
    {
        public DeclarationFileModel Data { get; set; }
    }
}
