/*
 * Describes one goods line of a declaration and serves as the element type of both the goods and
 * child_goods arrays of Declaration. Key and GoodsNumeric are the only scalar fields; every other
 * property is a nested section bound to its own snake_case key, covering measurement, rates,
 * description, packing, container, excise, delivery terms, payments and documents. Any section
 * missing from the JSON stays null after deserialization, so code reading a nested value must
 * check the section first.
 */
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    public class Goods
    {
        /// <summary>
        /// Key and GoodsNumeric are plain ints that read as 0 when missing; no code here makes them
        /// unique or sequential.
        /// </summary>
        [JsonPropertyName("key")]
        public int Key { get; set; }

        [JsonPropertyName("goods_numeric")]
        public int GoodsNumeric { get; set; }

        [JsonPropertyName("data")]
        public GoodsData Data { get; set; }

        [JsonPropertyName("measurement")]
        public GoodsMeasurement Measurement { get; set; }

        [JsonPropertyName("rate")]
        public GoodsRate Rate { get; set; }

        [JsonPropertyName("description")]
        public GoodsDescriptionType Description { get; set; }

        [JsonPropertyName("group_information_list")]
        public GoodsGroupInformationList GroupInformationList { get; set; }

        [JsonPropertyName("packing")]
        public GoodsPackaging Packing { get; set; }

        [JsonPropertyName("container")]
        public GoodsContainer Container { get; set; }

        [JsonPropertyName("excise_list")]
        public GoodsExciseList ExciseList { get; set; }

        [JsonPropertyName("delivery_term_list")]
        public DeliveryTermList DeliveryTermList { get; set; }

        [JsonPropertyName("condition")]
        public GoodsCondition Condition { get; set; }

        [JsonPropertyName("cim")]
        public GoodsCIM CIM { get; set; }

        [JsonPropertyName("stz_list")]
        public GoodsSTZList STZList { get; set; }

        /// <summary>
        /// The key is spelled preferency, the same as the property; changing the attribute would
        /// stop existing payloads from binding.
        /// </summary>
        [JsonPropertyName("preferency")]
        public GoodsPreferency Preferency { get; set; }

        [JsonPropertyName("procedure")]
        public GoodsProcedure Procedure { get; set; }

        [JsonPropertyName("quota")]
        public GoodsQuota Quota { get; set; }

        [JsonPropertyName("payment_list")]
        public GoodsPaymentList PaymentList { get; set; }

        [JsonPropertyName("percent")]
        public GoodsPercent Percent { get; set; }

        [JsonPropertyName("preceding_document_list")]
        public GoodsPrecedingDocumentList PrecedingDocumentList { get; set; }

        [JsonPropertyName("presented_document_list")]
        public GoodsPresentedDocumentList PresentedDocumentList { get; set; }
    }
}
