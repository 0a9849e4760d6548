/*
 * Интеграционный сервис таможни - Сервис сведений ГТД
 */

using System;

using System.Text.Json.Serialization;
namespace Cloud.Dto.v2
{
    /// <summary>
    /// ОТДЕЛЬНЫЕ ТОВАРЫ (Заголовок ГТД)
    /// </summary>
    public class GoodsData
    {
        /// <summary>
        /// Ключ блока. Заполняется при выгрузке: Порядковый номер начиная с 1.
        /// </summary>
        [JsonPropertyName("key")]
        public int Key { get; set; }


        /// <summary>
        /// Идентификатор с системе
        /// </summary>
        [JsonPropertyName("id")]
        public Guid ID { get; set; }

        /// <summary>
        /// Ссылка на родителя
        /// </summary>
        [JsonPropertyName("total_goody_id")]
        public Guid TotalGoodyID { get; set; }

        /// <summary>
        /// Код организации
        /// </summary>
        [JsonPropertyName("specification_id")]
        public string SpecificationID { get; set; }

        /// <summary>
        /// Номер спецификации
        /// </summary>
        [JsonPropertyName("specification_number")]
        public string SpecificationNumber { get; set; }

        /// <summary>
        /// Порядковый номер товара в ГТД
        /// </summary>
        [JsonPropertyName("sheet_number")]
        public int SheetNumber { get; set; }

        /// <summary>
        /// Дополнительный индекс товара
        /// </summary>
        [JsonPropertyName("goods_numeric")]
        public int GoodsNumeric { get; set; }

        /// <summary>
        /// 31.1 Сведения о наименовании товара
        /// </summary>
        [JsonPropertyName("good_features")]
        public string GoodFeatures { get; set; }

        /// <summary>
        /// Код ДТС-1
        /// </summary>
        [JsonPropertyName("goods_add_tnved_code")]
        public string GoodsAddTNVEDCode { get; set; }

        /// <summary>
        /// 33 Код товара
        /// </summary>
        [JsonPropertyName("goods_tnved_code")]
        public string GoodsTNVEDCode { get; set; }

        /// <summary>
        /// Код товара по классификатору ЕТТ ЕАЭС
        /// </summary>
        [JsonPropertyName("goods_classification_code")]
        public string GoodsClassificationCode { get; set; }

        /// <summary>
        /// Признак наличия Кода ДТС-1 (true - имеется, false - не имеется)
        /// </summary>
        [JsonPropertyName("goods_add_tnved_code_exists")]
        public bool GoodsAddTNVEDCodeExists { get; set; }

        /// <summary>
        /// Признак сведений о ДТС-2 (1-заявлен, 0-не заявлен)
        /// </summary>
        [JsonPropertyName("additional_sign")]
        public string AdditionalSign { get; set; }

        /// <summary>
        /// Признак сведений о ДТС-3 (1-заявлен, 0-не заявлен)
        /// </summary>
        [JsonPropertyName("intellect_property_sign")]
        public string IntellectPropertySign { get; set; }


        /// <summary>
        /// Признак сведений о ДТС-4 - Высокотехнологичный и (или) инновационный товар (1-да, 0-нет)
        /// </summary>
        [JsonPropertyName("priznak_p")]
        public string PriznakP { get; set; }

        /// <summary>
        /// Признак сведений о ДТС-5 - Основные, сопроводительные, упаковочные документы, составленные без бумажных носителей (1-да, 0-нет)
        /// </summary>
        [JsonPropertyName("priznak_i")]
        public string PriznakI { get; set; }

        /// <summary>
        /// Признак сведений о ДТС-6 - Код формы валютной выручки ЦБ (1-да, 0-нет)
        /// </summary>
        [JsonPropertyName("priznak_s")]
        public string PriznakS { get; set; }

        /// <summary>
        /// Признак сведений о  ДТС-7 - Транспортные (перевозочные) документы, составленные без бумажных носителей (1-да, 0-нет)
        /// </summary>
        [JsonPropertyName("priznak_n")]
        public string PriznakN { get; set; }

        /// <summary>
        /// Код страны происхождения товаров
        /// </summary>
        [JsonPropertyName("origin_country_code")]
        public string OriginCountryCode { get; set; }

        /// <summary>
        /// Country name paired with OriginCountryCode; both travel as strings, and nothing in this
        /// class keeps the name consistent with the code.
        /// </summary>
        [JsonPropertyName("origin_country_name")]
        public string OriginCountryName { get; set; }

        /// <summary>
        /// Код страны происхождения товаров (на случай нескольких стран)
        /// </summary>
        [JsonPropertyName("origin_country_code2")]
        public string OriginCountryCode2 { get; set; }

        /// <summary>
        /// Name for the second origin country, paired with OriginCountryCode2, for goods declared
        /// with more than one country of origin.
        /// </summary>
        [JsonPropertyName("origin_country_name2")]
        public string OriginCountryName2 { get; set; }

        /// <summary>
        /// 25.1 Признак  безвозмездной поставки
        /// </summary>
        [JsonPropertyName("gratis_delevery_indicator")]
        public bool GratisDeleveryIndicator { get; set; }

        /// <summary>
        /// Способ корректировки стоимости
        /// </summary>
        [JsonPropertyName("customs_cost_correct_method")]
        public string CustomsCostCorrectMethod { get; set; }

        /// <summary>
        /// Решение таможенного органа в отношении корректировки таможенной стоимости товаров
        /// </summary>
        [JsonPropertyName("customs_cost_solution")]
        public string CustomsCostSolution { get; set; }

        /// <summary>
        /// 43.1 Признак приведения сведений к единым единицам измерения
        /// </summary>
        [JsonPropertyName("customs_cost_clear_indicator")]
        public bool CustomsCostClearIndicator { get; set; }

        /// <summary>
        /// 43.2 Кратный  товар
        /// </summary>
        [JsonPropertyName("is_sub_goods_indicator")]
        public bool IsSubGoodsIndicator { get; set; }

        /// <summary>
        /// 43.3 Основной товар сложного набора
        /// </summary>
        [JsonPropertyName("is_main_goods_indicator")]
        public bool IsMainGoodsIndicator { get; set; }

        /// <summary>
        /// 43.4 Признак применения комбинированного тарифа
        /// </summary>
        [JsonPropertyName("combo_duty_indicator")]
        public bool ComboDutyIndicator { get; set; }

        /// <summary>
        /// Признак товаров, подлежащих лицензированию органов ВЭД РФ
        /// </summary>
        [JsonPropertyName("cim_sign")]
        public string CIMSign { get; set; }

        /// <summary>
        /// Признак применения мер ограничения
        /// </summary>
        [JsonPropertyName("restriction_sign")]
        public string RestrictionSign { get; set; }


        /// <summary>
        /// Признак применения мер ограничения СМП
        /// </summary>
        [JsonPropertyName("restriction_sign_smp")]
        public string RestrictionSignSMP { get; set; }


        /// <summary>
        /// Признак применения мер ограничения ИСН
        /// </summary>
        [JsonPropertyName("restriction_sign_isn")]
        public string RestrictionSignISN { get; set; }


        /// <summary>
        /// 44 Специальные отметки  (коды  НТМ-мер в составе комбинированной строки)
        /// </summary>
        [JsonPropertyName("ntm_codes")]
        public string NTMCodes { get; set; }

        /// <summary>
        /// Kind of goods description. Its serialized form depends on how GoodsDescriptionKind and
        /// the serializer options handle enums; without a string enum converter, System.Text.Json
        /// writes the numeric value.
        /// </summary>
        [JsonPropertyName("goods_description_kind")]
        public GoodsDescriptionKind GoodsDescriptionKind { get; set; }

        /// <summary>
        /// Номер записи  в  реестре  объектов  интеллектуальной собственности (охраняемых коммерческих обозначений)
        /// </summary>
        [JsonPropertyName("ipo_registry_number")]
        public string IPORegistryNumber { get; set; }

        /// <summary>
        /// Код  правообладателя объекта интеллектуальной собственности
        /// </summary>
        [JsonPropertyName("registry_owner_code")]
        public string RegistryOwnerCode { get; set; }

        /// <summary>
        /// Код страны регистрации правообладателя объекта интеллектуальной собственности
        /// </summary>
        [JsonPropertyName("registry_country_code")]
        public string RegistryCountryCode { get; set; }

        /// <summary>
        /// Name paired with RegistryCountryCode, the country where the rights holder of the
        /// intellectual property object is registered.
        /// </summary>
        [JsonPropertyName("registry_country_name")]
        public string RegistryCountryName { get; set; }

        /// <summary>
        /// 41-2 Характеристики нефтегазового месторождения
        /// </summary>
        [JsonPropertyName("oil_field")]
        public string OilField { get; set; }

        /// <summary>
        /// 47 Дополнение для ОЗ ТПО: подпункт 3.3.1.10  Положения о ТПО к Таможенному кодексу Таможенного союза
        /// </summary>
        [JsonPropertyName("tnved_contract")]
        public string TNVEDContract { get; set; }

        /// <summary>
        /// 39-2 Дата поставки
        /// </summary>
        [JsonPropertyName("delivery_time")]
        public DateTime DeliveryTime { get; set; }

        /// <summary>
        /// End of the delivery period that starts at DeliveryTime. DateTime is a value type, so an
        /// absent field deserializes as DateTime.MinValue rather than null, and senders cannot tell
        /// "not set" from a real date.
        /// </summary>
        [JsonPropertyName("delivery_time_end")]
        public DateTime DeliveryTimeEND { get; set; }

        /// <summary>
        /// Marking GTIN for column 33.3, kept as a string so that leading zeros survive
        /// serialization.
        /// </summary>
        [JsonPropertyName("g33_3_marking_gtin")]
        public string G33_3MarkingGtin { get; set; }

        /// <summary>
        /// Marking NTIN values for column 33.3, carried as one string; any list format inside it is
        /// up to the two sides of the exchange.
        /// </summary>
        [JsonPropertyName("g33_3_marking_ntins")]
        public string G33_3MarkingNtins { get; set; }


        /// <summary>
        /// GTM tags for this goods item. The array is null when the JSON omits the field, so
        /// readers must check it before iterating.
        /// </summary>
        [JsonPropertyName("gtm_tags")]
        public GtmTag[] GtmTags { get; set; }


        /// <summary>
        /// The JSON field name is spelled "ivestment_details" and must stay exactly as written to
        /// match the service contract, even though the property name is spelled correctly.
        /// </summary>
        [JsonPropertyName("ivestment_details")]
        public InvestmentDetails InvestmentDetails { get; set; }

        /// <summary>
        /// The JSON field name is spelled "goods_tracebility_measure_details" and must keep that
        /// spelling for the wire format to match.
        /// </summary>
        [JsonPropertyName("goods_tracebility_measure_details")]
        public GoodsTraceabilityMeasureDetails GoodsTraceabilityMeasureDetails { get; set; }
    }

    /// <summary>
    /// Сведения об инвестиционном проекте
    /// </summary>
    public class InvestmentDetails
    {
        /// <summary>
        /// Unified country code for the investment project, with its name in UnifiedCountryName.
        /// </summary>
        [JsonPropertyName("unified_country_code")]
        public string UnifiedCountryCode { get; set; }

        /// <summary>
        /// Country name paired with UnifiedCountryCode.
        /// </summary>
        [JsonPropertyName("unified_country_name")]
        public string UnifiedCountryName { get; set; }

        /// <summary>
        /// Порядковый номер инвестиционного проекта в списке инвестиционных проектов
        /// </summary>
        [JsonPropertyName("investmnet_project_seq_id")]
        public string InvestmentProjectSeqId { get; set; }

        /// <summary>
        /// Порядковый номер товара в списке товаров инвестиционного проекта
        /// </summary>
        [JsonPropertyName("investment_project_goods_seq_id")]
        public string InvestmentProjectGoodsSeqId { get; set; }

        /// <summary>
        /// Год проекта
        /// </summary>
        [JsonPropertyName("investment_project_year")]
        public string InvestmentProjectYear { get; set; }

        /// <summary>
        /// Код снижения ставок 
        /// </summary>
        [JsonPropertyName("investment_goods_list_kind_code")]
        public string InvestmentGoodsListKindCode { get; set; }
    }

    /// <summary>
    /// Сведения о прослеживаемости 
    /// </summary>
    public class GoodsTraceabilityMeasureDetails
    {
        /// <summary>
        /// Traceability quantity, measured in the Unit field below. A decimal keeps fractional
        /// measures exact, and an absent value reads as 0.
        /// </summary>
        [JsonPropertyName("goods_measure")]
        public decimal GoodsMeasure { get; set; }

        /// <summary>
        /// Unit of measure for GoodsMeasure; the number alone is meaningless without it.
        /// </summary>
        [JsonPropertyName("unit")]
        public Unit Unit { get; set; }
    }

}
