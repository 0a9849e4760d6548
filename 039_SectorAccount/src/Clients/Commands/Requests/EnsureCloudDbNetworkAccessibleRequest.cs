/*
 * Body for the cloud database access check; unlike the other requests, it carries no hardware
 * snapshot.
 */
namespace Sector.Account.Clients.Commands.Requests
{
    public class EnsureCloudDbNetworkAccessibleRequest 
    {
        public int Workplace { get; set; }
    }
}
