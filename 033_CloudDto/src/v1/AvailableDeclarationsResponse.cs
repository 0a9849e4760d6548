/*
 * Response carrying an array of declaration headers alongside the base status fields.
 */
namespace Cloud.Dto.v1
{
    public class AvailableDeclarationsResponse: BaseResponse
    {
        public DeclarationHeader[] Headers { get; set; }
    }
}
