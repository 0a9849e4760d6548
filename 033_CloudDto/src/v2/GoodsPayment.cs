using System;
using System.Text.Json.Serialization;
namespace Cloud.Dto.v2
{
    /// <summary>
    /// One row of payment calculation. The fields prefixed sys_ carry calculation state between
    /// this DTO and the client; the field comment on SysTaxBaseDisabled refers to js. Value types
    /// default to 0, false or DateTime.MinValue when absent.
    /// </summary>
    public class GoodsPayment
    {
        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("payment_mode_code")]
        public string PaymentModeCode { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("payment_amount")]
        public decimal PaymentAmount { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("payment_currency_code")]
        public string PaymentCurrencyCode { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("tax_base")]
        public decimal TaxBase { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("tax_base_currency_code")]
        public string TaxBaseCurrencyCode { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("rate")]
        public decimal Rate { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах. 
        /// </summary> 
        [JsonPropertyName("rate_type_code")]
        public string RateTypeCode { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах. 
        /// </summary> 
        [JsonPropertyName("rate_currency_code")]
        public string RateCurrencyCode { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("rate_tnved_qualifier_code")]
        public string RateTNVEDQualifierCode { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("weighting_factor")]
        public decimal WeightingFactor { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("comparison_operations_sign")]
        public string ComparisonOperationsSign { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("rate2")]
        public decimal Rate2 { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("rate_type_code2")]
        public string RateTypeCode2 { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("rate_currency_code2")]
        public string RateCurrencyCode2 { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("rate_tnved_qualifier_code2")]
        public string RateTNVEDQualifierCode2 { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("weighting_factor2")]
        public decimal WeightingFactor2 { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("operations_sign")]
        public string OperationsSign { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("comparison_result")]
        public string ComparisonResult { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("rate_use_date")]
        public DateTime RateUseDate { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("payment_code")]
        public string PaymentCode { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("number_days")]
        public int NumberDays { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("number_stages")]
        public int NumberStages { get; set; }

        /// <summary>
        /// Таблица 39. Сведения о платежах.
        /// </summary> 
        [JsonPropertyName("number_months")]
        public int NumberMonths { get; set; }

        /// <summary>
        /// Таблица 39. Ставка Tarifa 
        /// </summary> 
        [JsonPropertyName("tariff_rate")]
        public decimal TariffRate { get; set; }

        /// <summary>
        /// Номер строки
        /// </summary> 
        [JsonPropertyName("line_number")]
        public int LineNumber { get; set; }

        /// <summary>
        /// Kind of calculation item. It is an enum with no converter attribute here, so the default
        /// System.Text.Json handling applies and it is written as a number unless a converter is
        /// registered elsewhere.
        /// </summary>
        [JsonPropertyName("sys_item_type")]
        public PaymentCalculationItemType SysItemType { get; set; }

        /// <summary>
        /// Не учитывать налоговую базу в js
        /// </summary> 
        [JsonPropertyName("sys_tax_base_disabled")]
        public bool SysTaxBaseDisabled { get; set; }

        /// <summary>
        /// Rate type for the calculation. It is an enum and serialises the same way as SysItemType.
        /// </summary>
        [JsonPropertyName("sys_rate_type")]
        public PaymentCalculationRateType SysRateType { get; set; }

        /// <summary>
        /// Таможенный сбор
        /// </summary> 
        [JsonPropertyName("sys_sbor_main_sheet")]
        public decimal SysSborMainSheet { get; set; }

        /// <summary>
        /// Таможенный сбор
        /// </summary> 
        [JsonPropertyName("sys_sbor_additional_sheet")]
        public decimal SysSborAdditionalSheet { get; set; }
        /// <summary>
        /// Display string for the fee rate. It is not computed from the numeric fields.
        /// </summary>
        [JsonPropertyName("sys_rate_sbor_display")]
        public string SysRateSborDisplay { get; set; }

        /// <summary>
        /// Goods count used in the fee calculation. Absent JSON reads as 0.
        /// </summary>
        [JsonPropertyName("sys_goods_count")]
        public int SysGoodsCount { get; set; }

        /// <summary>
        /// Сумма платежа
        /// </summary> 
        [JsonPropertyName("sys_sbor_amount")]
        public decimal SysSborAmount { get; set; }

        /// <summary>
        /// Сумма платежа по выбранной ставке
        /// </summary> 
        [JsonPropertyName("sys_temporary_importation_amount")]
        public decimal SysTemporaryImportationAmount { get; set; }

        /// <summary>
        /// Сумма платежа по выбранной ставке
        /// </summary> 
        [JsonPropertyName("sys_temporary_importation_max_amount")]
        public decimal SysTemporaryImportationMaxAmount { get; set; }

        /// <summary>
        /// Вид расчета
        /// </summary> 
        [JsonPropertyName("sys_payment_type")]
        public PaymentCalculationType SysPaymentType { get; set; }

        /// <summary>
        /// Непосредственный Таможенный Адвалурный 
        /// </summary> 
        [JsonPropertyName("sys_tax_base_advalor")]
        public decimal SysTaxBaseAdvalor { get; set; }

        /// <summary>
        /// Непосредственный Таможенный Спецефический
        /// </summary> 
        [JsonPropertyName("sys_tax_base_specific")]
        public decimal SysTaxBaseSpecific { get; set; }

        /// <summary>
        /// Преференция изменения вручную Да
        /// </summary> 
        [JsonPropertyName("sys_manual_tax_base_indicator")]
        public bool SysManualTaxBaseIndicator { get; set; }

        /// <summary>
        /// Manual advalorem tax base. It goes with SysManualTaxBaseIndicator.
        /// </summary>
        [JsonPropertyName("sys_manual_tax_base_advalor")]
        public decimal SysManualTaxBaseAdvalor { get; set; }

        /// <summary>
        /// Manual specific tax base. It goes with SysManualTaxBaseIndicator.
        /// </summary>
        [JsonPropertyName("sys_manual_tax_base_specific")]
        public decimal SysManualTaxBaseSpecific { get; set; }

        /// <summary>
        /// Первая Ставка
        /// </summary> 
        [JsonPropertyName("sys_rate_advalor")]
        public decimal SysRateAdvalor { get; set; }
        /// <summary>
        /// Specific part of the first rate. SysRateAdvalor holds the ad valorem part.
        /// </summary>
        [JsonPropertyName("sys_rate_specific")]
        public decimal SysRateSpecific { get; set; }
        /// <summary>
        /// Type code of the first rate.
        /// </summary>
        [JsonPropertyName("sys_rate_type_code")]
        public string SysRateTypeCode { get; set; }
        /// <summary>
        /// Currency of the first rate.
        /// </summary>
        [JsonPropertyName("sys_rate_currency_code")]
        public string SysRateCurrencyCode { get; set; }
        /// <summary>
        /// Goods-nomenclature unit qualifier of the first rate.
        /// </summary>
        [JsonPropertyName("sys_rate_tnved_qualifier_code")]
        public string SysRateTNVEDQualifierCode { get; set; }
        /// <summary>
        /// Weighting factor of the first rate.
        /// </summary>
        [JsonPropertyName("sys_weighting_factor")]
        public decimal SysWeightingFactor { get; set; }

        /// <summary>
        /// Вторая Ставка
        /// </summary> 
        [JsonPropertyName("sys_rate_type_code2")]
        public string SysRateTypeCode2 { get; set; }
        /// <summary>
        /// Currency of the second rate.
        /// </summary>
        [JsonPropertyName("sys_rate_currency_code2")]
        public string SysRateCurrencyCode2 { get; set; }
        /// <summary>
        /// Currency name of the second rate, kept next to its code.
        /// </summary>
        [JsonPropertyName("sys_rate_currency_name2")]
        public string SysRateCurrencyName2 { get; set; }
        /// <summary>
        /// Unit qualifier code of the second rate.
        /// </summary>
        [JsonPropertyName("sys_rate_tnved_qualifier_code2")]
        public string SysRateTNVEDQualifierCode2 { get; set; }
        /// <summary>
        /// Unit qualifier name of the second rate.
        /// </summary>
        [JsonPropertyName("sys_rate_tnved_qualifier_name2")]
        public string SysRateTNVEDQualifierName2 { get; set; }
        /// <summary>
        /// Weighting factor of the second rate.
        /// </summary>
        [JsonPropertyName("sys_weighting_factor2")]
        public decimal SysWeightingFactor2 { get; set; }

        /// <summary>
        /// Третья Ставка
        /// </summary> 
        [JsonPropertyName("sys_rate3")]
        public decimal SysRate3 { get; set; }

        /// <summary>
        /// Type code of the third rate.
        /// </summary>
        [JsonPropertyName("sys_rate_type_code3")]
        public string SysRateTypeCode3 { get; set; }

        /// <summary>
        /// Currency of the third rate.
        /// </summary>
        [JsonPropertyName("sys_rate_currency_code3")]
        public string SysRateCurrencyCode3 { get; set; }

        /// <summary>
        /// Unit qualifier of the third rate.
        /// </summary>
        [JsonPropertyName("sys_rate_tnved_qualifier_code3")]
        public string SysRateTNVEDQualifierCode3 { get; set; }

        /// <summary>
        /// Weighting factor of the third rate.
        /// </summary>
        [JsonPropertyName("sys_weighting_factor3")]
        public decimal SysWeightingFactor3 { get; set; }

        /// <summary>
        /// Display flag that limits output to the specific rate.
        /// </summary>
        [JsonPropertyName("sys_show_only_rate_specific")]
        public bool SysShowOnlyRateSpecific { get; set; }

        /// <summary>
        /// Таможенный сбор
        /// </summary> 
        [JsonPropertyName("sys_total_amount")]
        public decimal SysTotalAmount { get; set; }

        /// <summary>
        /// Таможенный сбор
        /// </summary> 
        [JsonPropertyName("sys_total_amount2")]
        public decimal SysTotalAmount2 { get; set; }
        /// <summary>
        /// Tax sign as a byte. Values outside 0 to 255 fail to deserialize.
        /// </summary>
        [JsonPropertyName("sys_tax_sign")]
        public byte SysTaxSign { get; set; }
        /// <summary>
        /// Import flag. Absent JSON reads as false.
        /// </summary>
        [JsonPropertyName("sys_is_astana_import")]
        public bool SysIsAstanaImport { get; set; }
        /// <summary>
        /// Computed only and never serialised. It is true when PaymentModeCode begins with "4", for
        /// example "40" or "4", and false for null, empty or "14". StartsWith(string) here compares
        /// by the current culture.
        /// </summary>
        [JsonIgnore]
        public bool IsExcise => !string.IsNullOrEmpty(PaymentModeCode) && PaymentModeCode.StartsWith("4");
    }
}
