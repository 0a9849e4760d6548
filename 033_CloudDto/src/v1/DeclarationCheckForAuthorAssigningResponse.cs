/*
 * Reports separate conflict flags for the owner BIN and the owner user id.
 */
namespace Cloud.Dto.v1
{
    public class DeclarationCheckForAuthorAssigningResponse: BaseResponse
    {
        public bool HasOwnerBINConflict { get; set; }
        public bool HasOwnerUserIdConflict { get; set; }
    }
}
