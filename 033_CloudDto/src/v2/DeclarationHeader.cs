/*
 * Carries a flat summary of one declaration in a single JSON object, combining identifiers, party
 * BINs and names, registration number parts, procedure codes, totals, state flags and storage
 * bookkeeping. Several fields repeat values that Declaration keeps in nested sections, such as the
 * party BINs, the totals and the DTS, KDT and PGC flags, but nothing here copies or checks them.
 * FilledDate, ReleasedDate, RefDocumentID and ExcludeFromForeignGoodsReport are nullable and
 * accept JSON null. The other value-type fields fall back to their defaults when their key is
 * missing.
 */
using System;
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    public class DeclarationHeader
    {
        /// <summary>
        /// Id is spelled with a lowercase d here while Declaration uses ID; both bind to the same
        /// id key.
        /// </summary>
        [JsonPropertyName("id")]
        public Guid Id { get; set; }

        [JsonPropertyName("owner_user_id")]
        public Guid OwnerUserId { get; set; }

        [JsonPropertyName("customer_id")]
        public int CustomerId { get; set; }

        [JsonPropertyName("owner_bin")]
        public string OwnerBIN { get; set; }

        /// <summary>
        /// Each party contributes its BIN here and its name further down, as separate strings with
        /// no link between them.
        /// </summary>
        [JsonPropertyName("consignor_bin")]
        public string ConsignorBIN { get; set; }

        [JsonPropertyName("consignee_bin")]
        public string ConsigneeBIN { get; set; }

        [JsonPropertyName("financial_person_bin")]
        public string FinancialPersonBIN { get; set; }

        [JsonPropertyName("declarant_bin")]
        public string DeclarantBIN { get; set; }

        [JsonPropertyName("workplace")]
        public string Workplace { get; set; }

        /// <summary>
        /// FilledDate and ReleasedDate are nullable, so a JSON null reads as null instead of
        /// failing; RegNum2, DateVersion, CreatedAt and UpdatedAt are not nullable and do fail on
        /// null.
        /// </summary>
        [JsonPropertyName("filled_date")]
        public DateTime? FilledDate { get; set; }

        [JsonPropertyName("released")]
        public bool Released { get; set; }

        [JsonPropertyName("released_date")]
        public DateTime? ReleasedDate { get; set; }

        [JsonPropertyName("number")]
        public string Number { get; set; }

        [JsonPropertyName("reg_num1")]
        public string RegNum1 { get; set; }

        [JsonPropertyName("reg_num2")]
        public DateTime RegNum2 { get; set; }

        [JsonPropertyName("reg_num3")]
        public string RegNum3 { get; set; }

        [JsonPropertyName("status")]
        public int Status { get; set; }

        [JsonPropertyName("customs_procedure")]
        public string CustomsProcedure { get; set; }

        [JsonPropertyName("customs_mode_code")]
        public string CustomsModeCode { get; set; }

        [JsonPropertyName("preceding_customs_mode_code")]
        public string PrecedingCustomsModeCode { get; set; }

        [JsonPropertyName("goods_transfer_feature")]
        public string GoodsTransferFeature { get; set; }

        [JsonPropertyName("declaration_kind")]
        public string DeclarationKind { get; set; }

        [JsonPropertyName("goods_count")]
        public int GoodsCount { get; set; }

        /// <summary>
        /// TotalPackageNumber is an int here, whereas MainMeasurement stores total_package_number
        /// as a string; by default System.Text.Json reads neither a JSON number into a string nor a
        /// quoted number into an int, so the same payload value cannot feed both.
        /// </summary>
        [JsonPropertyName("total_package_number")]
        public int TotalPackageNumber { get; set; }

        [JsonPropertyName("consignor_name")]
        public string ConsignorName { get; set; }

        [JsonPropertyName("consignee_name")]
        public string ConsigneeName { get; set; }

        [JsonPropertyName("financial_person_name")]
        public string FinancialPersonName { get; set; }

        [JsonPropertyName("declarant_name")]
        public string DeclarantName { get; set; }

        [JsonPropertyName("declarant_iin")]
        public string DeclarantIIN { get; set; }

        [JsonPropertyName("declarant_first_name")]
        public string DeclarantFirstName { get; set; }

        [JsonPropertyName("declarant_last_name")]
        public string DeclarantLastName { get; set; }

        [JsonPropertyName("declarant_middle_name")]
        public string DeclarantMiddleName { get; set; }

        [JsonPropertyName("goods_description")]
        public string GoodsDescription { get; set; }

        [JsonPropertyName("contract_currency_code")]
        public string ContractCurrencyCode { get; set; }

        [JsonPropertyName("contract_currency_name")]
        public string ContractCurrencyName { get; set; }

        /// <summary>
        /// Totals use decimal, so amounts and weights keep exact decimal digits, for example 0.1
        /// plus 0.2 sums to exactly 0.3.
        /// </summary>
        [JsonPropertyName("total_invoice_amount")]
        public decimal TotalInvoiceAmount { get; set; }

        [JsonPropertyName("total_cust_cost")]
        public decimal TotalCustCost { get; set; }

        [JsonPropertyName("total_gross_weight")]
        public decimal TotalGrossWeight { get; set; }

        [JsonPropertyName("total_net_weight")]
        public decimal TotalNetWeight { get; set; }

        [JsonPropertyName("vto_sign")]
        public bool VtoSign { get; set; }

        [JsonPropertyName("revoked")]
        public bool Revoked { get; set; }

        [JsonPropertyName("conditional_release")]
        public bool ConditionalRelease { get; set; }

        [JsonPropertyName("ref_document_id")]
        public Guid? RefDocumentID { get; set; }

        [JsonPropertyName("kdt_report")]
        public int KDTReport { get; set; }

        [JsonPropertyName("container_description")]
        public string ContainerDescription { get; set; }

        /// <summary>
        /// This flag is a nullable bool, so it has three states: true, false and null when unset.
        /// </summary>
        [JsonPropertyName("exclude_from_foreign_goods_report")]
        public bool? ExcludeFromForeignGoodsReport { get; set; }

        [JsonPropertyName("transport_mode_code")]
        public string TransportModeCode { get; set; }

        [JsonPropertyName("comment")]
        public string Comment { get; set; }

        [JsonPropertyName("version")]
        public int Version { get; set; }

        [JsonPropertyName("dts_exists")]
        public bool DTSExists { get; set; }

        [JsonPropertyName("kdt_exists")]
        public bool KDTExists { get; set; }

        [JsonPropertyName("pgc_exists")]
        public bool PGCExists { get; set; }

        [JsonPropertyName("date_version")]
        public DateTime DateVersion { get; set; }

        [JsonPropertyName("structure_version")]
        public int StructureVersion { get; set; }

        [JsonPropertyName("is_deleted")]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// RowId is a long, so values past int.MaxValue (2,147,483,647) still fit.
        /// </summary>
        [JsonPropertyName("row_id")]
        public long RowId { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime UpdatedAt { get; set; }

        [JsonPropertyName("resolution")]
        public short Resolution { get; set; }
    }
}
