/*
 * Returns the declaration's file descriptions, without file contents.
 */
using Cloud.SDK.Models.Declaration;

namespace Cloud.SDK.Responses
{
    public class DeclarationFilesResponse : BaseResponse
    {
        public DeclarationFileModel[] Files { get; set; }
    }
}
