/*
 * Models a subject in JSON: names, language, tax and identity data, address, contact, an embedded
 * SubjectBranch, and a run of flags and codes. Boolean and integer fields cannot be null, so a
 * missing key reads as false or zero, and a missing SubjectBranch reads as null.
 */
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    /// <summary>
    /// IsOrganization and OrganizationKind are stored independently, and no rule here ties the kind
    /// to the flag.
    /// </summary>
    public class SubjectOrganization
    {
        [JsonPropertyName("organization_name")]
        public string OrganizationName { get; set; }

        [JsonPropertyName("short_name")]
        public string ShortName { get; set; }

        [JsonPropertyName("organization_language")]
        public string OrganizationLanguage { get; set; }

        [JsonPropertyName("itn")]
        public ITN ITN { get; set; }

        [JsonPropertyName("identity_card")]
        public IdentityCard IdentityCard { get; set; }

        [JsonPropertyName("address")]
        public Address Address { get; set; }

        [JsonPropertyName("contact")]
        public Contact Contact { get; set; }

        /// <summary>
        /// Null unless subject_branch is present. The branch carries its own ITN, address and
        /// contact, separate from the organization's.
        /// </summary>
        [JsonPropertyName("subject_branch")]
        public SubjectBranch SubjectBranch { get; set; }

        // TFIO015
        [JsonPropertyName("contractor_indicator")]
        public bool ContractorIndicator { get; set; }

        // TFIO020
        [JsonPropertyName("subject_additional_code")]
        public int SubjectAdditionalCode { get; set; }

        // TFIO028
        [JsonPropertyName("is_organization")]
        public bool IsOrganization { get; set; }

        // TFIO023
        [JsonPropertyName("organization_kind")]
        public int OrganizationKind { get; set; }

        // TFIO021
        [JsonPropertyName("okpo")]
        public string OKPO { get; set; }

        // TFIO019
        [JsonPropertyName("reg_number")]
        public string RegNumber { get; set; }

        /// <summary>
        /// Only a flag is stored here; the class builds no full name from OrganizationName or
        /// ShortName.
        /// </summary>
        [JsonPropertyName("display_full_name")]
        public bool DisplayFullName { get; set; }

        // TFIO033
        [JsonPropertyName("mpo")]
        public string MPO { get; set; }

        // TFIO012, TFIO025, TFIO026, TFIO027
        [JsonPropertyName("string_value")]
        public string StringValue { get; set; }

        // TFIO022
        [JsonPropertyName("equal_declarant")]
        public bool EqualDeclarant { get; set; }

        // TFIO035
        [JsonPropertyName("subject_unified_country_code")]
        public string SubjectUnifiedCountryCode { get; set; }

        // TFIO036
        [JsonPropertyName("subject_unified_country_name")]
        public string SubjectUnifiedCountryName { get; set; }

        // TFIO039
        [JsonPropertyName("is_authorized_economic_operator")]
        public bool IsAuthorizedEconomicOperator { get; set; }
    }
}
