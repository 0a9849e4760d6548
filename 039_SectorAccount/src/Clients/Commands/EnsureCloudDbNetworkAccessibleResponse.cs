/*
 * Reply to the cloud database access check, holding only its resulting state.
 */
namespace Sector.Account.Clients.Commands
{
    public class EnsureCloudDbNetworkAccessibleResponse
    {
        public CloudDbNetworkAccessibleState State { get; set; }
    }
}
