/*
 * Reports the result of the registry exists check as one flag.
 */
namespace Cloud.SDK.Responses
{
    public class DeclarationRegistryExistsResponse : BaseResponse
    {
        public bool Exists { get; set; }
    }
}
