/*
 * Returns the declarant and accountant emails, plus the filler's name parts and phone, as separate
 * strings.
 */
namespace Cloud.SDK.Responses
{
    public class TicketSenderInfoResponse : BaseResponse
    {
        public string DeclarantEmail { get; set; }
        public string AccountantEmail { get; set; }
        public string FillerFirstName { get; set; }
        public string FillerLastName { get; set; }
        public string FillerMiddleName { get; set; }
        public string FillerPhone { get; set; }
    }
}
