/*
 * Returns a full TicketModel.
 */
namespace Cloud.Dto.v1
{
    public class TicketResponse: BaseResponse
    {
        public TicketModel Ticket { get; set; }
    }
}
