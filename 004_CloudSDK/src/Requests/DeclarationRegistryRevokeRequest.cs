/*
 * Carries only the registry number to revoke.
 */
namespace Cloud.SDK.Requests
{
    public class DeclarationRegistryRevokeRequest
    {
        public string RegistryNumber { get; set; }
    }
}
