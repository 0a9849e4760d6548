/*
 * Returns one full ticket model on top of the base result.
 */
using Cloud.SDK.Models.Share;

namespace Cloud.SDK.Responses
{
    public class TicketResponse : BaseResponse
    {
        public TicketModel Ticket { get; set; }
    }
}
