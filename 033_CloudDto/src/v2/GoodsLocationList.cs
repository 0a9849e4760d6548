/*
 * Carries a list of goods locations in JSON. Each location names an information type, customs
 * office, country, location, owner BIN and post, then one or more placement forms: a customs zone,
 * a warehouse document, a transport block or an address. A type string sits beside these parts,
 * but nothing in the classes ties it to which part is filled, so several parts or none may be set.
 * Each location also records an svh name and a registry flag.
 */
using System;
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    public class GoodsLocationList
    {
        /// <summary>
        /// Null when items is absent, while an empty array means the JSON listed no locations.
        /// </summary>
        [JsonPropertyName("items")]
        public GoodsLocation[] Items { get; set; }
    }

    /// <summary>
    /// The nested parts declared in this file are classes and stay null when their keys are
    /// missing, so readers must check for null before using them.
    /// </summary>
    public class GoodsLocation
    {
        //K59.K59_PKT2_A TExport_Import.DOPC_PROC_CODE
        [JsonPropertyName("information_type_code")]
        public string InformationTypeCode { get; set; }

        //K59.PROC_NAME TExport_Import.DOPC_PROC
        [JsonPropertyName("information_type_name")]
        public string InformationTypeName { get; set; }

        //K59.K59_PKT2_B
        [JsonPropertyName("customs_office")]
        public string CustomsOffice { get; set; }

        //K59.K59_PKT2_C TExport_Import.DOPC_COUNTRY_CODE
        [JsonPropertyName("customs_country_code")]
        public string CustomsCountryCode { get; set; }

        //K59.K59_PKT3_T
        //K59.K59_PKT3_T2
        [JsonPropertyName("location_name")]
        public string LocationName { get; set; }

        //K59.K59_PKT3_PR
        [JsonPropertyName("owner_bin")]
        public string OwnerBIN { get; set; }

        //K59.K59_PKT3_D
        [JsonPropertyName("customs_post")]
        public string CustomsPost { get; set; }

        //K59.K59_PKT4_TYPE
        [JsonPropertyName("type")]
        public string Type { get; set; }

        //K59.K59_PKT4_A
        [JsonPropertyName("goods_location_place")]
        public GoodsLocationPlace GoodsLocationPlace { get; set; }

        //K59.K59_PKT4_B TDOPC_WAREHOUSE
        [JsonPropertyName("goods_location_warehouse")]
        public WarehousePlace GoodsLocationWarehouse { get; set; }

        //K59.K59_PKT4_C
        [JsonPropertyName("transport")]
        public GoodsLocationTransport Transport { get; set; }

        //K59.K59_PKT4_J18
        [JsonPropertyName("address")]
        public Address Address { get; set; }

        //K59.FACILITY
        [JsonPropertyName("svh_name")]
        public string SVHName { get; set; }

        //K59.EXIST_IN_SVH
        [JsonPropertyName("is_registry_svh")]
        public bool IsRegistrySVH { get; set; }
    }

    /// <summary>
    /// TransportIdentifiers is an array, so one location can list several identifiers. The
    /// indicator flag defaults to false when its key is absent.
    /// </summary>
    public class GoodsLocationTransport
    {
        //TExport_Import.DOPC_TRANSPORT_KIND_INDICATOR, K59.K59_TRANS_KIND
        [JsonPropertyName("transport_kind_indicator")]
        public bool TransportKindIndicator { get; set; }

        //TExport_Import.DOPC_TYPE_TRANSPORT
        [JsonPropertyName("transport_kind")]
        public string TransportKind { get; set; }

        //K59.K59_TRANS_SIGN
        [JsonPropertyName("transport_identifiers")]
        public string[] TransportIdentifiers { get; set; }
    }

    /// <summary>
    /// A single string holds the customs zone number, and no format is checked here.
    /// </summary>
    public class GoodsLocationPlace
    {
        //K59.K59_PKT4_A, K59.K59_PKT4A, K59.K59_PKT4AT
        [JsonPropertyName("number_customs_zone")]
        public string NumberCustomsZone { get; set; }
    }

    /// <summary>
    /// DocumentModeCode is a string read from document_mode_code. DocumentDate becomes
    /// DateTime.MinValue if its key is missing.
    /// </summary>
    public class WarehousePlace
    {
        //TExport_Import.DOPC_WAREHOUSE | TDOPC_WAREHOUSE.DOC_NAME
        [JsonPropertyName("document_name")]
        public string DocumentName { get; set; }

        //TExport_Import.DOPC_WAREHOUSE | TDOPC_WAREHOUSE.NUMBER_DOC
        [JsonPropertyName("document_number")]
        public string DocumentNumber { get; set; }

        //TExport_Import.DOPC_WAREHOUSE | TDOPC_WAREHOUSE.DATE_DOC
        [JsonPropertyName("document_date")]
        public DateTime DocumentDate { get; set; }

        //TExport_Import.DOPC_WAREHOUSE | TDOPC_WAREHOUSE.VALIDITY_PERIOD
        [JsonPropertyName("document_mode_code")]
        public string DocumentModeCode { get; set; }
    }
}
