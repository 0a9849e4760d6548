/*
 * Carries only a registry number for the exists check.
 */
namespace Cloud.SDK.Requests
{
    public class DeclarationRegistryExistsRequest
    {
        public string RegistryNumber { get; set; }
    }
}
