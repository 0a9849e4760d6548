using System;

using System.Text.Json.Serialization;

/* 
Интеграционный сервис таможни - Сервис сведений ГТД
 */
namespace Cloud.Dto.v2
{
    /// <summary>
    /// СВЕДЕНИЯ О ТАМОЖЕННЫХ СБОРАХ
    /// </summary>
    public class Rate
    {
        /// <summary>
        /// /Uid
        /// </summary>
        [JsonPropertyName("id")]
        public Guid ID { get; set; }

        /// <summary>
        /// Код ТН ВЭД ЕАЭС
        /// </summary>
        [JsonPropertyName("tnved")]
        public string Tnved { get; set; }

        /// <summary>
        /// Комментарий
        /// </summary>
        [JsonPropertyName("comment")]
        public string Comment { get; set; }

        /// <summary>
        /// Признак используется для блокировки окончательного начисления пошлин (true - рассчитано но не начислено)
        /// </summary>
        [JsonPropertyName("contingent_accrual")]
        public bool ContingentAccrual { get; set; }

        /// <summary>
        /// Ставка таможенной пошлины в % от С.С.
        /// </summary>
        [JsonPropertyName("tax_advalor")]
        public decimal TaxAdvalor { get; set; }

        /// <summary>
        /// Ставка таможенной пошлины в денежном выражении
        /// </summary>
        [JsonPropertyName("tax_specific")]
        public decimal TaxSpecific { get; set; }

        /// <summary>
        /// Объект обложения (сумма или количество)
        /// </summary>
        [JsonPropertyName("tax_base")]
        public decimal TaxBase { get; set; }

        /// <summary>
        /// Единица измерения
        /// </summary>
        [JsonPropertyName("tax_unit_id")]
        public Guid TaxUnitID { get; set; }

        /// <summary>
        /// Вид валюты
        /// </summary>
        [JsonPropertyName("tax_currency_id")]
        public Guid TaxCurrencyID { get; set; }

        /// <summary>
        /// Вид пошлины
        /// </summary>
        [JsonPropertyName("tax_sign")]
        public byte TaxSign { get; set; }

        /// <summary>
        /// Способ уплаты пошлин
        /// </summary>
        [JsonPropertyName("payment_code")]
        public string PaymentCode { get; set; }

        /// <summary>
        /// Ставка таможенной пошлины в % от С.С. на случай нескольких
        /// </summary>
        [JsonPropertyName("tax_advalor2")]
        public decimal TaxAdvalor2 { get; set; }

        /// <summary>
        /// Ставка таможенной пошлины в денежном выражении на случай нескольких
        /// </summary>
        [JsonPropertyName("tax_specific2")]
        public decimal TaxSpecific2 { get; set; }

        /// <summary>
        /// Объект обложения (сумма или количество) на случай нескольких
        /// </summary>
        [JsonPropertyName("tax_base2")]
        public decimal TaxBase2 { get; set; }

        /// <summary>
        /// Единица измерения на случай нескольких
        /// </summary>
        [JsonPropertyName("tax_unit_id2")]
        public Guid TaxUnitID2 { get; set; }

        /// <summary>
        /// Вид валюты на случай нескольких
        /// </summary>
        [JsonPropertyName("tax_currency_id2")]
        public Guid TaxCurrencyID2 { get; set; }

        /// <summary>
        /// Вид пошлины на случай нескольких
        /// </summary>
        [JsonPropertyName("tax_sign2")]
        public byte TaxSign2 { get; set; }

        /// <summary>
        /// Специальный флаг
        /// </summary>
        [JsonPropertyName("has_exception")]
        public byte HasException { get; set; }

        /// <summary>
        /// Дата начала действия тарифа. Используется для расчета значений в валюте страны
        /// </summary>
        [JsonPropertyName("begin_date")]
        public DateTime BeginDate { get; set; }

        /// <summary>
        /// Дата конца действия тарифа. Используется для расчета значений в валюте страны
        /// </summary>
        [JsonPropertyName("end_date")]
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Ставка таможенного сбора
        /// </summary>
        [JsonPropertyName("rate_detail")]
        public string RateDetail { get; set; }

        /// <summary>
        /// Код категории лица указанного в графе 14 ДТ, доступно только для сборов, код пошлины 2010
        /// </summary>
        [JsonPropertyName("rate_id")]
        public byte RateID { get; set; }

        /// <summary>
        /// Решения органов ВЭД РФ о тарифных льготах
        /// </summary>
        [JsonPropertyName("goverment_resolution_id")]
        public Guid GovermentResolutionID { get; set; }

        /// <summary>
        /// Строка отображения ставки
        /// </summary>
        [JsonPropertyName("rate_str")]
        public string RateStr { get; set; }

        /// <summary>
        /// Код преференции для вывода в ПЛП
        /// </summary>
        [JsonPropertyName("preferency")]
        public string Preferency { get; set; }

        /// <summary>
        /// Код компенсации для вывода в ПЛП
        /// </summary>
        [JsonPropertyName("child_preferency")]
        public string ChildPreferency { get; set; }

        /// <summary>
        /// Код пошлины
        /// </summary>
        [JsonPropertyName("additional_code")]
        public string AdditionalCode { get; set; }

        /// <summary>
        /// Признак расчета ВТО
        /// </summary>
        [JsonPropertyName("vto_sign")]
        public bool VtoSign { get; set; }

        /// <summary>
        /// Код редакции ETTбез преференции
        /// </summary>
        [JsonPropertyName("tax_empty")]
        public int TaxEmpty { get; set; }

        /// <summary>
        /// Признак расчета пошлины по ETT
        /// </summary>
        [JsonPropertyName("ett_sign")]
        public bool EttSign { get; set; }

        /// <summary>
        /// Дополнительное описание
        /// </summary>
        [JsonPropertyName("description")]
        public string Description { get; set; }

        /// <summary>
        /// Расчет таможенных платежей 
        /// 0 - учетный вариант
        /// 1 - расчетный вариант
        /// </summary>
        [JsonPropertyName("taxes_calc")]
        public byte TaxesCalc { get; set; }
    }

    /// <summary>
    /// Set of rates that apply to one goods item: duty, excise, special protective, antidumping and
    /// special duties, plus fee settings and the tax rate. Any Rate left out of the JSON is null.
    /// </summary>
    public class GoodsRate
    {
        /// <summary>
        /// Ввозная пошлина
        /// </summary>
        [JsonPropertyName("rate_duty")]
        public Rate RateDuty { get; set; }

        /// <summary>
        /// Акциз
        /// </summary>
        [JsonPropertyName("rate_excise")]
        public Rate RateExcise { get; set; }

        /// <summary>
        /// Акциз на случай вывода альтернативного акциза
        /// </summary>
        [JsonPropertyName("rate_excise2")]
        public Rate RateExcise2 { get; set; }

        /// <summary>
        /// Специальная защитная пошлина
        /// </summary>
        [JsonPropertyName("rate_Safe_duty")]
        public Rate RateSafeDuty { get; set; }

        /// <summary>
        /// Антидемпинговая пошлина
        /// </summary>
        [JsonPropertyName("rate_antidemping")]
        public Rate RateAntidemping { get; set; }

        /// <summary>
        /// Специальная пошлина
        /// </summary>
        [JsonPropertyName("rate_special")]
        public Rate RateSpecial { get; set; }

        /// <summary>
        /// Способ начислениия сбора. 0-по ставке (%), 1-с суммы (RUB), 2-с тонны (RUB), 3-со 100кг (RUB)
        /// </summary>
        [JsonPropertyName("sbor_method")]
        public int SborMethod { get; set; }

        /// <summary>
        /// Сбор с основного листа (RUB)
        /// </summary>
        [JsonPropertyName("sbor_main_sheet")]
        public decimal SborMainSheet { get; set; }

        /// <summary>
        /// Сбор с дополнительного листа (RUB)
        /// </summary>
        [JsonPropertyName("sbor_additional_sheet")]
        public decimal SborAdditionalSheet { get; set; }

        /// <summary>
        /// Сбор в % от C.C. (%)
        /// </summary>
        [JsonPropertyName("sbor_percent")]
        public decimal SborPercent { get; set; }

        /// <summary>
        /// Display text for the fee rate. Nothing here derives it from SborMethod, SborPercent or
        /// the sheet amounts, so it can fall out of step with them.
        /// </summary>
        [JsonPropertyName("rate_sbor_display")]
        public string RateSborDisplay { get; set; }

        /// <summary>
        /// Ставка налога
        /// </summary>
        [JsonPropertyName("rate_nds")]
        public decimal RateNDS { get; set; }

        /// <summary>
        /// Признак индикатора взимания ввозных пошлин (true - обычный расчет, false - не считать)
        /// </summary>
        [JsonPropertyName("duty_advalor_indicator")]
        public bool DutyAdvalorIndicator { get; set; }

        /// <summary>
        /// Признак расчета экспортного акциза
        /// </summary>
        [JsonPropertyName("exp_excise_indicator")]
        public bool ExpExciseIndicator { get; set; }

        /// <summary>
        /// Дополнительные коды сборов
        /// </summary>
        [JsonPropertyName("additional_codes")]
        public string AdditionalCodes { get; set; }
    }

}
