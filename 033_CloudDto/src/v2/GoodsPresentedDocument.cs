/*
 * JSON form of a presented document, with each property bound by JsonPropertyName to a snake_case
 * key. Codes and numbers are strings and dates are DateTime, plus one decimal and one int.
 * Renaming a property keeps its JSON key, while editing an attribute string changes it.
 */
using System;
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    /// <summary>
    /// Document presented for a goods item (box 44); dates read as DateTime.MinValue when absent.
    /// </summary>
    public class GoodsPresentedDocument
    {
        [JsonPropertyName("document_mode_code")]
        public string DocumentModeCode { get; set; }

        [JsonPropertyName("document_name")]
        public string DocumentName { get; set; }

        [JsonPropertyName("document_number")]
        public string DocumentNumber { get; set; }

        /// <summary>
        /// DateTime is not nullable, so with System.Text.Json a JSON null here throws on reading.
        /// An unset date is written back as 0001-01-01T00:00:00 rather than left out, unless the
        /// serializer options skip default values.
        /// </summary>
        [JsonPropertyName("document_date")]
        public DateTime DocumentDate { get; set; }

        [JsonPropertyName("customs_code")]
        public string CustomsCode { get; set; }

        [JsonPropertyName("country_code")]
        public string CountryCode { get; set; }

        [JsonPropertyName("special_simplified_code")]
        public string SpecialSimplifiedCode { get; set; }

        [JsonPropertyName("document_begin_actions_date")]
        public DateTime DocumentBeginActionsDate { get; set; }

        [JsonPropertyName("document_end_actions_date")]
        public DateTime DocumentEndActionsDate { get; set; }

        [JsonPropertyName("presenting_lacking_date")]
        public DateTime PresentingLackingDate { get; set; }

        [JsonPropertyName("temporary_import_code")]
        public string TemporaryImportCode { get; set; }

        [JsonPropertyName("temporary_storage_import_date")]
        public DateTime TemporaryStorageImportDate { get; set; }

        [JsonPropertyName("customs_payment_mode_code_type")]
        public string CustomsPaymentModeCodeType { get; set; }

        [JsonPropertyName("supply_status")]
        public string SupplyStatus { get; set; }

        /// <summary>
        /// A decimal, so an amount like 1234.56 keeps its exact value. A JSON string here fails to
        /// read unless the options allow numbers in strings.
        /// </summary>
        [JsonPropertyName("processing_goods_cost")]
        public decimal ProcessingGoodsCost { get; set; }

        /// <summary>
        /// Read as a JSON number. A fractional value such as 1.5 does not fit an int and fails to
        /// read.
        /// </summary>
        [JsonPropertyName("providing_indication_mark")]
        public int ProvidingIndicationMark { get; set; }

        [JsonPropertyName("tir_page_number")]
        public string TIRPageNumber { get; set; }

        [JsonPropertyName("tir_holder_id")]
        public string TIRHolderID { get; set; }

        [JsonPropertyName("reg_number_document")]
        public string RegNumberDocument { get; set; }

        [JsonPropertyName("consignment_item_ordinal")]
        public string ConsignmentItemOrdinal { get; set; }

        [JsonPropertyName("app_number")]
        public string AppNumber { get; set; }

        [JsonPropertyName("goods_numeric_lic")]
        public string GoodsNumericLic { get; set; }

        /// <summary>
        /// A single DateTime, not a start and end pair.
        /// </summary>
        [JsonPropertyName("processing_period")]
        public DateTime ProcessingPeriod { get; set; }
    }
}
