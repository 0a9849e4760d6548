/*
 * Requests for activation by code, refresh by key ID and workplace type, and a promotion for one
 * workplace; each carries the hardware snapshot.
 */
namespace Sector.Account.Clients.Commands.Requests
{
    public class ActivationRequest : AccountRequest
    {
        public string ActivationCode { get; set; }
    }

    public class RefreshRequest : AccountRequest
    {
        public uint KeyId { get; set; }
        public WorkplaceType WorkplaceType { get; set; }
    }

    public class PromoGTMRequest : AccountRequest
    {
        public int WorkplaceNumber { get; set; }
    }
}
