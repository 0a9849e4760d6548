/*
 * Existence flag plus the header of the conflicting declaration.
 */
namespace Cloud.Dto.v1
{
    public class DeclarationCheckNumberResponse: BaseResponse
    {
        public bool Exists { get; set; }
        public DeclarationHeader ConflictDeclaration { get; set; }
    }
}
