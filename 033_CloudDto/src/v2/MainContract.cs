/*
 * Holds the contract-level data of a declaration, read from the main_contract key of Declaration.
 * Most fields come in code and name pairs, such as the currencies and the trade, dispatch, origin
 * and destination countries. Each pair is two independent strings, and nothing here keeps them
 * consistent. Direction and DeliveryTerm are nested types, and VtoSign is the only bool.
 */
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    public class MainContract
    {
        [JsonPropertyName("direction")]
        public Direction Direction { get; set; }

        [JsonPropertyName("customs_procedure")]
        public string CustomsProcedure { get; set; }

        [JsonPropertyName("customs_mode_code")]
        public string CustomsModeCode { get; set; }

        [JsonPropertyName("customs_mode_name")]
        public string CustomsModeName { get; set; }

        [JsonPropertyName("electronic_document_sign")]
        public string ElectronicDocumentSign { get; set; }

        [JsonPropertyName("declaration_kind")]
        public string DeclarationKind { get; set; }

        /// <summary>
        /// The contract currency and the sbor currency are separate code and name pairs, while the
        /// customs cost currency has only a code.
        /// </summary>
        [JsonPropertyName("contract_currency_code")]
        public string ContractCurrencyCode { get; set; }

        [JsonPropertyName("contract_currency_name")]
        public string ContractCurrencyName { get; set; }

        [JsonPropertyName("trade_country_code")]
        public string TradeCountryCode { get; set; }

        [JsonPropertyName("trade_country_name")]
        public string TradeCountryName { get; set; }

        [JsonPropertyName("dispatch_country_code")]
        public string DispatchCountryCode { get; set; }

        [JsonPropertyName("dispatch_country_name")]
        public string DispatchCountryName { get; set; }

        [JsonPropertyName("origin_country_code")]
        public string OriginCountryCode { get; set; }

        [JsonPropertyName("origin_country_name")]
        public string OriginCountryName { get; set; }

        [JsonPropertyName("destination_country_code")]
        public string DestinationCountryCode { get; set; }

        [JsonPropertyName("destination_country_name")]
        public string DestinationCountryName { get; set; }

        /// <summary>
        /// ContainerIndicator is a string here, not a bool, so its accepted values rest on the data
        /// rather than on the type.
        /// </summary>
        [JsonPropertyName("container_indicator")]
        public string ContainerIndicator { get; set; }

        [JsonPropertyName("deal_feature_code")]
        public string DealFeatureCode { get; set; }

        [JsonPropertyName("deal_nature_code")]
        public string DealNatureCode { get; set; }

        /// <summary>
        /// VtoSign also appears in DeclarationHeader under the same key vto_sign.
        /// </summary>
        [JsonPropertyName("vto_sign")]
        public bool VtoSign { get; set; }

        [JsonPropertyName("sbor_currency_code")]
        public string SborCurrencyCode { get; set; }

        [JsonPropertyName("sbor_currency_name")]
        public string SborCurrencyName { get; set; }

        [JsonPropertyName("cust_cost_currency_code")]
        public string CustCostCurrencyCode { get; set; }

        [JsonPropertyName("delivery_term")]
        public DeliveryTerm DeliveryTerm { get; set; }
    }
}
