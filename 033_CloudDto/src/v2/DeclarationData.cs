/*
 * Holds the registration and status block of a declaration, read from the declaration_data key of
 * Declaration. RegNum2 is a DateTime while its siblings RegNum1 and RegNum3 are strings.
 */
using System;
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    public class DeclarationData
    {
        [JsonPropertyName("customer_id")]
        public int CustomerID { get; set; }

        [JsonPropertyName("workplace")]
        public string Workplace { get; set; }

        [JsonPropertyName("reg_num1")]
        public string RegNum1 { get; set; }

        /// <summary>
        /// As a non-nullable DateTime, a JSON null here makes System.Text.Json throw, and a missing
        /// key leaves DateTime.MinValue.
        /// </summary>
        [JsonPropertyName("reg_num2")]
        public DateTime RegNum2 { get; set; }

        [JsonPropertyName("reg_num3")]
        public string RegNum3 { get; set; }

        [JsonPropertyName("kdt_number")]
        public int KDTNumber { get; set; }

        [JsonPropertyName("number")]
        public string Number { get; set; }

        [JsonPropertyName("conditional_release")]
        public bool ConditionalRelease { get; set; }

        /// <summary>
        /// RefDocumentID and ReleasedDate are non-nullable here, whereas DeclarationHeader declares
        /// them nullable, so an unset value shows as Guid.Empty or DateTime.MinValue rather than
        /// null.
        /// </summary>
        [JsonPropertyName("ref_document_id")]
        public Guid RefDocumentID { get; set; }

        [JsonPropertyName("kdt_report")]
        public int KDTReport { get; set; }

        /// <summary>
        /// The JSON key here is exclude_foreign_goods_report, while DeclarationHeader reads
        /// exclude_from_foreign_goods_report, so the two types do not share this key.
        /// </summary>
        [JsonPropertyName("exclude_foreign_goods_report")]
        public bool ExcludeForeignGoodsReport { get; set; }

        [JsonPropertyName("comment")]
        public string Comment { get; set; }

        [JsonPropertyName("status")]
        public int Status { get; set; }

        [JsonPropertyName("released")]
        public bool Released { get; set; }

        [JsonPropertyName("released_date")]
        public DateTime ReleasedDate { get; set; }

        [JsonPropertyName("revoked")]
        public bool Revoked { get; set; }

        [JsonPropertyName("resolution")]
        public short Resolution { get; set; }
    }
}
