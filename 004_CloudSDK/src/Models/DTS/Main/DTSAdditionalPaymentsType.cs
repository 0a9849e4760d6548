/*
 * Holds two column strings for additional payments, plus text on the payment and its condition.
 */
namespace Cloud.SDK.Models.DTS.Main
{
    public class DTSAdditionalPaymentsType
    {
        public string Column9A { get; set; }
        public string Column9B { get; set; }
        public string PaymentDescription { get; set; }
        public string PaymentConditionDescription { get; set; }
    }
}
