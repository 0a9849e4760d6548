/*
 * Describes an organization branch in JSON with a name, kpp, ITN, language, address and contact.
 * SubjectOrganization embeds it under subject_branch.
 */
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    public class SubjectBranch
    {
        [JsonPropertyName("organization_name")]
        public string OrganizationName { get; set; }

        [JsonPropertyName("kpp")]
        public string KPP { get; set; }

        [JsonPropertyName("itn")]
        public ITN ITN { get; set; }

        [JsonPropertyName("language")]
        public string Language { get; set; }

        [JsonPropertyName("address")]
        public Address Address { get; set; }

        [JsonPropertyName("contact")]
        public Contact Contact { get; set; }
    }
}
