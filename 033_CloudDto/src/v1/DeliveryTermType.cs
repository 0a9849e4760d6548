namespace Cloud.Dto.v1
{
    /// <summary>
    /// Delivery terms (Incoterms code) and the place they refer to.
    /// </summary>
    public class DeliveryTermType
    {
        public string DeliveryTermsStringCode { get; set; }
        public string DeliveryTermsNumericCode { get; set; }
        public string DeliveryPlace { get; set; }
    }
}
