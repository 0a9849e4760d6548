using System;

namespace Cloud.Dto.v1
{
    /// <summary>
    /// Начисления к уплате
    /// </summary>
    public class GoodsPaymentsType
    {

        /// <summary>
        /// Month count at list level. Each GoodsPaymentItemType also has its own NumberMonths; this
        /// type does not link the two.
        /// </summary>
        public int NumberMonths { get; set; }

        /// <summary>
        /// Payment lines. Null when absent from JSON.
        /// </summary>
        public GoodsPaymentItemType[] Payments { get; set; }
    }

    /// <summary>
    /// One payment calculation line. Members without the Sys prefix map to the commented exchange
    /// fields. Sys* members are working values kept with the line.
    /// </summary>
    public class GoodsPaymentItemType
    {
        /// <summary>
        /// 2.2.1.3.26.1 Код режима определения размера платежей
        /// paymentModeCode
        /// </summary>
        public string PaymentModeCode { get; set; }

        /// <summary>
        /// 2.2.1.3.26.2 Сумма платежа в валюте его начисления
        /// amountPayment
        /// </summary>
        public decimal PaymentAmount { get; set; }

        /// <summary>
        /// 3.2.1.3.26.3 Код валюты суммы платежа
        /// currencyCodePayment
        /// </summary>
        public string PaymentCurrencyCode { get; set; }

        /// <summary>
        /// 2.2.1.3.26.5 Таможенная стоимость/иная база для начисления
        /// taxBaseQuantity
        /// </summary>
        public decimal TaxBase { get; set; }

        /// <summary>
        /// 3.2.1.3.26.6 Код валюты таможенной стоимости/иной базы ставки налога
        /// taxBaseCode
        /// </summary>
        public string TaxBaseCurrencyCode { get; set; }


        /// <summary>
        /// 2.2.1.3.26.7 Ставка платежа – ОСНОВНОЙ БЛОК
        /// rateCharged
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 2.2.1.3.26.8 Код применяемой ставки платежа – ОСНОВНОЙ БЛОК
        /// rateCode
        /// </summary>
        public string RateTypeCode { get; set; }

        /// <summary>
        /// 2.2.1.3.26.9 Код валюты ставки – ОСНОВНОЙ БЛОК
        /// rateCurrencyCode
        /// </summary>
        public string RateCurrencyCode { get; set; }

        /// <summary>
        /// 2.2.1.3.26.10 Код единицы ставки платежа из ТНВЭД – ОСНОВНОЙ БЛОК
        /// rateTIUMeasureCode[1]
        /// </summary>
        public string RateTNVEDQualifierCode { get; set; }

        /// <summary>
        /// 2.2.1.3.26.11 Весовой показатель ставки платежа – ОСНОВНОЙ БЛОК
        /// rateCalcItemQuantity[1]
        /// </summary>
        public decimal WeightingFactor { get; set; }

        /// <summary>
        /// 2.2.1.3.26.12 Знак арифметической операции первой и второй составных частей ставки платежа – ОСНОВНОЙ БЛОК
        /// arithmeticOperationSignCode[1]
        /// </summary>
        public string ComparisonOperationsSign { get; set; }

        /// <summary>
        /// 2.2.1.3.26.13 Вторая составная часть ставки платежа – ОСНОВНОЙ БЛОК
        /// rateCharged[2]
        /// </summary>
        public decimal Rate2 { get; set; }

        /// <summary>
        /// 2.2.1.3.26.14 Код применяемой второй составной части ставки платежа – ОСНОВНОЙ БЛОК
        /// rateCode[2]
        /// </summary>
        public string RateTypeCode2 { get; set; }

        /// <summary>
        /// 2.2.1.3.26.15 Код валюты второй составной части ставки платежа – ОСНОВНОЙ БЛОК
        /// rateCurrencyCode[2]
        /// </summary>
        public string RateCurrencyCode2 { get; set; }

        /// <summary>
        /// 2.2.1.3.26.16 Код единицы второй составной части ставки платежа – ОСНОВНОЙ БЛОК
        /// rateTIUMeasureCode[2]
        /// </summary>
        public string RateTNVEDQualifierCode2 { get; set; }

        /// <summary>
        /// 2.2.1.3.26.17 Весовой показатель второй составной части ставки платежа – ОСНОВНОЙ БЛОК
        /// rateCalcItemQuantity[2]
        /// </summary>
        public decimal WeightingFactor2 { get; set; }

        /// <summary>
        /// 2.2.1.3.26.18 Знак арифметической операции между результатами расчета платежа – «зелёным» и «красным» бланка
        /// mathematicalActionCodes
        /// </summary>
        public string OperationsSign { get; set; }

        /// <summary>
        /// 2.2.1.3.26.19 Знак сравнения результатов расчета (резервный показатель) – «да» (ИСТИНА) – «зеленый» бланк, «нет» (ЛОЖЬ) – «красный» бланк
        /// conditionAcceptance
        /// </summary>
        public string ComparisonResult { get; set; }

        /// <summary>
        /// 2.2.1.3.26.20 Дата применения для расчета ставок платежа
        /// dateRatePayment
        /// </summary>
        public DateTime RateUseDate { get; set; }

        /// <summary>
        /// 2.2.1.3.26.24 Код платежа (определяется справочниками/классификаторами ЕАЭС)
        /// paymentCode
        /// </summary>
        public string PaymentCode { get; set; }

        /// <summary>
        /// 2.2.1.3.26.25 Количество дней в отчетном периоде
        /// dayQuantity
        /// </summary>
        public int NumberDays { get; set; }

        /// <summary>
        /// 2.2.1.3.26.26 Количество этапов
        /// quantityStages
        /// </summary>
        public int NumberStages { get; set; }

        /// <summary>
        /// 2.2.1.3.26.27 Количество месяцев в периоде
        /// monthQuantity
        /// </summary>
        public int NumberMonths { get; set; }

        /// <summary>
        /// Decimal, defaulting to 0 when absent.
        /// </summary>
        public decimal TariffRate { get; set; }

        /// <summary>
        /// Line number within the payment list. Nothing here enforces that it is unique or ordered.
        /// </summary>
        public int LineNumber { get; set; }

        /// <summary>
        /// Enum value. An unknown name or number fails or passes depending on serializer settings.
        /// </summary>
        public PaymentCalculationItemType SysItemType { get; set; }

        /// <summary>
        /// When true, the tax base is marked as not editable.
        /// </summary>
        public bool SysTaxBaseDisabled { get; set; }


        /// <summary>
        /// Enum selecting the rate kind used for this line.
        /// </summary>
        public PaymentCalculationRateType SysRateType { get; set; }

        /// <summary>
        /// Mirrors SborMainSheet on GoodsRateType.
        /// </summary>
        public decimal SysSborMainSheet { get; set; }

        /// <summary>
        /// Mirrors SborAdditionalSheet on GoodsRateType.
        /// </summary>
        public decimal SysSborAdditionalSheet { get; set; }

        /// <summary>
        /// Display text; mirrors RateSborDisplay on GoodsRateType.
        /// </summary>
        public string SysRateSborDisplay { get; set; }

        /// <summary>
        /// Goods count used for this line; 0 when absent.
        /// </summary>
        public int SysGoodsCount { get; set; }

        /// <summary>
        /// Fee amount for the line.
        /// </summary>
        public decimal SysSborAmount { get; set; }

        /// <summary>
        /// Amount for temporary importation.
        /// </summary>
        public decimal SysTemporaryImportationAmount { get; set; }

        /// <summary>
        /// Upper amount for temporary importation, kept next to SysTemporaryImportationAmount.
        /// </summary>
        public decimal SysTemporaryImportationMaxAmount { get; set; }

        /// <summary>
        /// Enum for the payment type.
        /// </summary>
        public PaymentCalculationType SysPaymentType { get; set; }

        /// <summary>
        /// Ad valorem tax base. SysTaxBaseSpecific holds the specific one.
        /// </summary>
        public decimal SysTaxBaseAdvalor { get; set; }

        /// <summary>
        /// Specific (per-unit) tax base.
        /// </summary>
        public decimal SysTaxBaseSpecific { get; set; }

        /// <summary>
        /// When true, the manual bases below apply in place of the computed ones.
        /// </summary>
        public bool SysManualTaxBaseIndicator { get; set; }

        /// <summary>
        /// Manual ad valorem base; only meaningful with SysManualTaxBaseIndicator set.
        /// </summary>
        public decimal SysManualTaxBaseAdvalor { get; set; }

        /// <summary>
        /// Manual specific base; only meaningful with SysManualTaxBaseIndicator set.
        /// </summary>
        public decimal SysManualTaxBaseSpecific { get; set; }

        /// <summary>
        /// Ad valorem rate part.
        /// </summary>
        public decimal SysRateAdvalor { get; set; }

        /// <summary>
        /// Specific rate part.
        /// </summary>
        public decimal SysRateSpecific { get; set; }

        /// <summary>
        /// Working copy of the rate code; RateTypeCode is the exchanged value.
        /// </summary>
        public string SysRateTypeCode { get; set; }

        /// <summary>
        /// Working copy of the rate currency.
        /// </summary>
        public string SysRateCurrencyCode { get; set; }

        /// <summary>
        /// Working copy of the unit code.
        /// </summary>
        public string SysRateTNVEDQualifierCode { get; set; }

        /// <summary>
        /// Working copy of the weighting factor.
        /// </summary>
        public decimal SysWeightingFactor { get; set; }

        /// <summary>
        /// Second rate part; the working twin of RateTypeCode2.
        /// </summary>
        public string SysRateTypeCode2 { get; set; }

        /// <summary>
        /// Currency of the second rate part.
        /// </summary>
        public string SysRateCurrencyCode2 { get; set; }

        /// <summary>
        /// Display name paired with SysRateCurrencyCode2.
        /// </summary>
        public string SysRateCurrencyName2 { get; set; }

        /// <summary>
        /// Unit code of the second rate part.
        /// </summary>
        public string SysRateTNVEDQualifierCode2 { get; set; }

        /// <summary>
        /// Display name paired with SysRateTNVEDQualifierCode2.
        /// </summary>
        public string SysRateTNVEDQualifierName2 { get; set; }

        /// <summary>
        /// Weighting factor of the second rate part.
        /// </summary>
        public decimal SysWeightingFactor2 { get; set; }

        /// <summary>
        /// Third rate part, which has no exchanged counterpart in this type.
        /// </summary>
        public decimal SysRate3 { get; set; }

        /// <summary>
        /// Code of the third rate part.
        /// </summary>
        public string SysRateTypeCode3 { get; set; }

        /// <summary>
        /// Currency of the third rate part.
        /// </summary>
        public string SysRateCurrencyCode3 { get; set; }

        /// <summary>
        /// Unit code of the third rate part.
        /// </summary>
        public string SysRateTNVEDQualifierCode3 { get; set; }

        /// <summary>
        /// Weighting factor of the third rate part.
        /// </summary>
        public decimal SysWeightingFactor3 { get; set; }

        /// <summary>
        /// When true, only the specific rate is shown.
        /// </summary>
        public bool SysShowOnlyRateSpecific { get; set; }

        /// <summary>
        /// Total of the line.
        /// </summary>
        public decimal SysTotalAmount { get; set; }

        /// <summary>
        /// Second total kept alongside SysTotalAmount.
        /// </summary>
        public decimal SysTotalAmount2 { get; set; }

        /// <summary>
        /// Stored as a byte, so the range is 0 to 255.
        /// </summary>
        public byte SysTaxSign { get; set; }
        
        /// <summary>
        /// Используется для пропуска вычислений для Астаны, 
        /// если значение на клиенте равно "1"
        /// </summary>
        public bool SysIsAstanaImport { get; set; }
    }
}
