/*
 * Maps the full JSON form of a declaration onto a tree of v2 DTOs through System.Text.Json,
 * binding each property to a snake_case key with JsonPropertyName. Scalar identity fields sit next
 * to nested sections for contract, measurement, parties, transport, payments and goods. A key
 * absent from the JSON leaves its property at the default: null for sections and arrays,
 * Guid.Empty for ID and OwnerUserId, false for the flags and 0 for Version. The wire names live
 * only in the attributes, so renaming a C# property leaves the JSON unchanged, while editing an
 * attribute stops existing payloads from binding.
 */
using System;
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    public class Declaration
    {
        [JsonPropertyName("id")]
        public Guid ID { get; set; }

        [JsonPropertyName("owner_bin")]
        public string OwnerBIN { get; set; }

        [JsonPropertyName("owner_user_id")]
        public Guid OwnerUserId { get; set; }

        [JsonPropertyName("declaration_data")]
        public DeclarationData DeclarationData { get; set; }

        [JsonPropertyName("main_data")]
        public MainData MainData { get; set; }

        [JsonPropertyName("main_contract")]
        public MainContract MainContract { get; set; }

        [JsonPropertyName("main_measurement")]
        public MainMeasurement MainMeasurement { get; set; }

        /// <summary>
        /// The four parties share the SubjectOrganization type and differ only by their JSON key.
        /// </summary>
        [JsonPropertyName("consignor")]
        public SubjectOrganization Consignor { get; set; }

        [JsonPropertyName("consignee")]
        public SubjectOrganization Consignee { get; set; }

        [JsonPropertyName("financial_person")]
        public SubjectOrganization FinancialPerson { get; set; }

        [JsonPropertyName("declarant")]
        public SubjectOrganization Declarant { get; set; }

        [JsonPropertyName("border_customs_office_list")]
        public BorderCustomsOfficeList BorderCustomsOfficeList { get; set; }

        /// <summary>
        /// Both transport slots use Transport; which one a value lands in is decided only by its
        /// key.
        /// </summary>
        [JsonPropertyName("departure_arrival_transport")]
        public Transport DepartureArrivalTransport { get; set; }

        [JsonPropertyName("border_transport")]
        public Transport BorderTransport { get; set; }

        [JsonPropertyName("goods_location_list")]
        public GoodsLocationList GoodsLocationList { get; set; }

        [JsonPropertyName("customs_payment_list")]
        public CustomsPaymentList CustomsPaymentList { get; set; }

        [JsonPropertyName("delay_payment_list")]
        public DelayPaymentList DelayPaymentList { get; set; }

        [JsonPropertyName("filled_person")]
        public FilledPerson FilledPerson { get; set; }

        [JsonPropertyName("expense_table")]
        public ExpenseTable ExpenseTable { get; set; }

        [JsonPropertyName("currency_list")]
        public CurrencyList CurrencyList { get; set; }

        [JsonPropertyName("property_list")]
        public PropertyList PropertyList { get; set; }

        [JsonPropertyName("goods_list")]
        public GoodsList GoodsList { get; set; }

        /// <summary>
        /// Goods and ChildGoods are separate arrays of the same element type; nothing here links a
        /// child item to a parent, and either is null when its key is missing.
        /// </summary>
        [JsonPropertyName("goods")]
        public Goods[] Goods { get; set; }

        [JsonPropertyName("child_goods")]
        public Goods[] ChildGoods { get; set; }

        [JsonPropertyName("dts")]
        public DTSInfo DTS { get; set; }

        [JsonPropertyName("kdt")]
        public KDTInfo KDT { get; set; }

        [JsonPropertyName("pgc")]
        public PGCInfo PGC { get; set; }

        /// <summary>
        /// These flags are stored apart from the DTS, KDT and PGC objects above, and no code here
        /// keeps them in step.
        /// </summary>
        [JsonPropertyName("dts_exists")]
        public bool DTSExists { get; set; }

        [JsonPropertyName("kdt_exists")]
        public bool KDTExists { get; set; }

        [JsonPropertyName("pgc_exists")]
        public bool PGCExists { get; set; }

        [JsonPropertyName("version")]
        public int Version { get; set; }
    }
}
