/*
 * Single existence flag on top of the status fields.
 */
namespace Cloud.Dto.v1
{
    public class DeclarationRegistryExistsResponse: BaseResponse
    {
        public bool Exists { get; set; }
    }
}
