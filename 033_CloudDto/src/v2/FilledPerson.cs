/*
 * Describes a person record in JSON through System.Text.Json: name parts, an IIN, a head flag and
 * post, plus nested contact, identity card, representative certificate, representative and
 * authorities document objects, a registration number and an execution date. The three nested
 * classes declared here each hold a document name, number and date. The certificate adds BIN, IIN
 * and ITN, and the authorities document adds a second date. Those nested objects are null when
 * their keys are absent, and every DateTime then reads as DateTime.MinValue.
 */
using System;
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    public class FilledPerson
    {
        // TPersonTypeInfo.PERS_KIND
        [JsonPropertyName("security_label_code")]
        public string SecurityLabelCode { get; set; }

        // TPersonTypeInfo.PERS_SURNAME
        [JsonPropertyName("person_surname")]
        public string PersonSurname { get; set; }

        // TPersonTypeInfo.PERS_NAME
        [JsonPropertyName("person_name")]
        public string PersonName { get; set; }

        // TPersonTypeInfo.PERS_MIDDLE_NAME
        [JsonPropertyName("person_middle_name")]
        public string PersonMiddleName { get; set; }

        // TPersonTypeInfo.IIN
        [JsonPropertyName("iin")]
        public string IIN { get; set; }

        // TPersonTypeInfo.IS_HEAD
        [JsonPropertyName("is_head")]
        public bool IsHead { get; set; }

        // TPersonTypeInfo.PERS_POST
        [JsonPropertyName("person_post")]
        public string PersonPost { get; set; }

        /// <summary>
        /// Contact and IdentityCard also appear in SubjectOrganization, so changing those types
        /// affects both payloads.
        /// </summary>
        [JsonPropertyName("contact")]
        public Contact Contact { get; set; }

        [JsonPropertyName("identity_card")]
        public IdentityCard IdentityCard { get; set; }

        [JsonPropertyName("customs_repres_certificate")]
        public CustomsRepresCertificate CustomsRepresCertificate { get; set; }

        [JsonPropertyName("customs_representative")]
        public CustomsRepresentative CustomsRepresentative { get; set; }

        /// <summary>
        /// The JSON key is spelled authorites_document, and a client must send that exact spelling
        /// for the value to bind.
        /// </summary>
        [JsonPropertyName("authorites_document")]
        public AuthoritesDocument AuthoritesDocument { get; set; }

        // TPersonTypeInfo.REG_NUM
        [JsonPropertyName("reg_number_doc")]
        public string RegNumberDoc { get; set; }

        /// <summary>
        /// This property is non-nullable, so a payload without execution_date yields
        /// DateTime.MinValue instead of null.
        /// </summary>
        [JsonPropertyName("execution_date")]
        public DateTime ExecutionDate { get; set; }
    }

    /// <summary>
    /// BIN and IIN are plain strings kept side by side, and nothing here requires one or the other
    /// to be filled.
    /// </summary>
    public class CustomsRepresCertificate
    {
        // TUcrtOrg.DOC_NAME
        [JsonPropertyName("document_name")]
        public string DocumentName { get; set; }

        // TUcrtOrg.CERT_NUM
        [JsonPropertyName("document_number")]
        public string DocumentNumber { get; set; }

        // TUcrtOrg.DOC_DATE
        [JsonPropertyName("document_date")]
        public DateTime DocumentDate { get; set; }

        // TUcrtOrg.BIN
        [JsonPropertyName("bin")]
        public string BIN { get; set; }

        // TUcrtOrg.IIN
        [JsonPropertyName("iin")]
        public string IIN { get; set; }

        // TUcrtOrg.ITN
        [JsonPropertyName("itn")]
        public ITN ITN { get; set; }
    }

    public class CustomsRepresentative
    {
        // TCustomRepresentatives.DOC_NAME
        [JsonPropertyName("document_name")]
        public string DocumentName { get; set; }

        // TCustomRepresentatives.NUM_DOC
        [JsonPropertyName("document_number")]
        public string DocumentNumber { get; set; }

        // TCustomRepresentatives.DATE_DOC
        [JsonPropertyName("document_date")]
        public DateTime DocumentDate { get; set; }
    }

    /// <summary>
    /// ComplationAuthorityDate binds only to the key complation_authority_date, spelled as shown.
    /// </summary>
    public class AuthoritesDocument
    {
        // TPersonTypeInfoNUM_DOC_GTD55, TAuthoritesDocumentsCtmK56.DOC_NAME
        [JsonPropertyName("document_name")]
        public string DocumentName { get; set; }

        // TAuthoritesDocumentsCtmK56.NUM_DOC, TPersonTypeInfoDOC_NUM_GTD55 
        [JsonPropertyName("document_number")]
        public string DocumentNumber { get; set; }

        // TAuthoritesDocumentsCtmK56.DATE_DOC, TPersonTypeInfoDATE_GTD55
        [JsonPropertyName("document_date")]
        public DateTime DocumentDate { get; set; }

        // TPersonTypeInfo.SIGN_DATE
        [JsonPropertyName("complation_authority_date")]
        public DateTime ComplationAuthorityDate { get; set; }
    }
}
