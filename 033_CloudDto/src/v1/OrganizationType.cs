namespace Cloud.Dto.v1
{
    /// <summary>
    /// Organisation or person taking part in a declaration (consignor, consignee, declarant...).
    /// Named like the byte enum Cloud.Dto.OrganizationType, which it hides inside Cloud.Dto.v1.
    /// </summary>
    public class OrganizationType
    {
        public string OrganizationName { get; set; }
        public string ShortName { get; set; }
        public string OrganizationLanguage { get; set; }
        public ITNType ITN { get; set; }
        public IdentityCardType IdentityCard { get; set; }
        public AddressType Address { get; set; }
        public ContactType Contact { get; set; }
        public bool ContractorIndicator { get; set; }
        public int SubjectAdditionalCode { get; set; }
        public bool IsOrganization { get; set; }
        public int OrganizationKind { get; set; }
        public string OKPO { get; set; }
        public string RegNumber { get; set; }
        public bool DisplayFullName { get; set; }
        public string MPO { get; set; }
        public string StringValue { get; set; }
        public bool EqualDeclarant { get; set; }
        public string SubjectUnifiedCountryCode { get; set; }
        public string SubjectUnifiedCountryName { get; set; }
        public bool IsAuthorizedEconomicOperator { get; set; }
    }
}
