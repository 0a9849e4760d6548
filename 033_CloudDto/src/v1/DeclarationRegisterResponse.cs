/*
 * Conflict flag plus the header of the declaration it conflicts with.
 */
namespace Cloud.Dto.v1
{
    public class DeclarationRegisterResponse: BaseResponse
    {
        public bool Conflict { get; set; }
        public DeclarationHeader ConflictDeclaration { get; set; }
    }
}
