namespace Cloud.Dto.v1
{
    /// <summary>
    /// Postal address; StringValue holds the address as one line.
    /// </summary>
    public class AddressType
    {
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string Region { get; set; }
        public string City { get; set; }
        public string StreetHouse { get; set; }
        public string PostalCode { get; set; }
        public string StringValue { get; set; }
    }
}
