/*
 * Returns one declaration header with the status fields.
 */
namespace Cloud.Dto.v1
{
    public class DeclarationHeaderResponse: BaseResponse
    {
        public DeclarationHeader Header { get; set; }
    }
}
