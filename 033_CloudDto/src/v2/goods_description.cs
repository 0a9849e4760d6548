using System.Text.Json.Serialization;
/* 
Интеграционный сервис таможни - Сервис сведений ГТД
 */
namespace Cloud.Dto.v2
{
    /// <summary>
    /// Goods description for column 31.1, together with the commodity-code description and the
    /// goods identification means.
    /// </summary>
    public class GoodsDescriptionType
    {
        /// <summary>
        /// 31.1 Сведения о наименовании товара
        /// </summary>
        [JsonPropertyName("goods_description")]
        public string GoodsDescription { get; set; }

        /// <summary>
        /// Description text matching the goods commodity code, sent alongside the free-form
        /// GoodsDescription.
        /// </summary>
        [JsonPropertyName("tnved_description")]
        public string TnvedDescription { get; set; }

        /// <summary>
        /// Средства идентификации товаров в ДТ: для ТПО
        /// </summary>
        [JsonPropertyName("dt_identification_means")]
        public GoodsDTIdentificationMeans DTIdentificationMeans { get; set; }


    }

    /// <summary>
    /// Сведения об идентификационных средствах товаров.
    /// </summary>
    public class GoodsDTIdentificationMeans
    {
        /// <summary>
        /// Признак не подлежит обязательному заполнению графы 31. (true-да, false-нет)
        /// </summary>
        [JsonPropertyName("not_export")]
        public string NotExport { get; set; }

        /// <summary>
        /// Marking code for the identification means, paired with CIMQuantity.
        /// </summary>
        [JsonPropertyName("cim_marking_code")]
        public string CIMMarkingCode { get; set; }

        /// <summary>
        /// Number of marking items. An absent field deserializes as 0, not as "unknown".
        /// </summary>
        [JsonPropertyName("cim_quantity")]
        public int CIMQuantity { get; set; }

        /// <summary>
        /// Код цели маркировки
        /// </summary>
        [JsonPropertyName("information_kind_code")]
        public string InformationKindCode { get; set; }

        /// <summary>
        /// Диапазоны кодов идентификационных средств товаров
        /// </summary>
        [JsonPropertyName("code_ranges")]
        public GoodsDTIdentificationMeansRange[] CodeRanges { get; set; }

    }

    /// <summary>
    /// Диапазоны кодов идентификационных средств товаров
    /// </summary>
    public class GoodsDTIdentificationMeansRange
    {
        /// <summary>
        /// Начальный код диапазона
        /// </summary>
        [JsonPropertyName("first")]
        public string First { get; set; }

        /// <summary>
        /// Конечный код диапазона
        /// </summary>
        [JsonPropertyName("last")]
        public string Last { get; set; }

        /// <summary>
        /// Код вида агрегации
        /// </summary>
        [JsonPropertyName("aggregation_kind_code")]
        public string AggregationKindCode { get; set; }

        /// <summary>
        /// Код вида кода идентификации, применяемый в отношении товаров
        /// </summary>
        [JsonPropertyName("identification_means_kind_code")]
        public string IdentificationMeansKindCode { get; set; }


        /// <summary>
        /// Identifier for the range, sent under the JSON name "ai_id".
        /// </summary>
        [JsonPropertyName("ai_id")]
        public string AIid { get; set; }

        /// <summary>
        /// Flag for the range, sent as "is_atk"; an absent value reads as false.
        /// </summary>
        [JsonPropertyName("is_atk")]
        public bool IsATK { get; set; }
    }
}
