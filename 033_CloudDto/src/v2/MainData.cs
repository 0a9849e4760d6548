/*
 * Holds the general data of a declaration, read from the main_data key of Declaration: local user,
 * customs representatives, document type, language, owner, creation date, country program,
 * recipient country and tags.
 */
using System;
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    public class MainData
    {
        /// <summary>
        /// LocalUserID is nullable and accepts JSON null, while OwnerID is a plain Guid that falls
        /// back to Guid.Empty when its key is missing.
        /// </summary>
        [JsonPropertyName("local_user_id")]
        public Guid? LocalUserID { get; set; }

        [JsonPropertyName("local_user_name")]
        public string LocalUserName { get; set; }

        [JsonPropertyName("customs_representative_id")]
        public int CustomsRepresentativeID { get; set; }

        /// <summary>
        /// The representative list and the tag list are arrays that stay null when their keys are
        /// absent.
        /// </summary>
        [JsonPropertyName("customs_representative_list")]
        public CustomsRepresentativeItem[] CustomsRepresentativeList { get; set; }

        [JsonPropertyName("document_type")]
        public int DocumentType { get; set; }

        [JsonPropertyName("language")]
        public string Language { get; set; }

        [JsonPropertyName("owner_id")]
        public Guid OwnerID { get; set; }

        [JsonPropertyName("create_date")]
        public DateTime CreateDate { get; set; }

        [JsonPropertyName("country_program")]
        public CountryProgram CountryProgram { get; set; }

        [JsonPropertyName("recipient_country_code")]
        public string RecipientCountryCode { get; set; }

        [JsonPropertyName("is_new_format_goods")]
        public bool IsNewFormatGoods { get; set; }

        [JsonPropertyName("gtm_tags")]
        public GtmTag[] GtmTags { get; set; }
    }
}
