namespace Cloud.Dto.v1
{
    /// <summary>
    /// Email, телефон и ФИО декларанта и бухгалтера
    /// </summary>
    public class TicketSenderInfoResponse: BaseResponse
    {
        /// <summary>
        /// Any of these may be null when the contact is unknown.
        /// </summary>
        public string DeclarantEmail { get; set; }
        public string AccountantEmail { get; set; }
        public string FillerFirstName { get; set; }
        public string FillerLastName { get; set; }
        public string FillerMiddleName { get; set; }
        public string FillerPhone { get; set; }
    }
}
