namespace Cloud.Dto.v1
{
    /// <summary>
    /// All rate blocks for one goods item. Each RateType member is null when absent.
    /// </summary>
    public class GoodsRateType
    {
        /// <summary>
        /// ТАМОЖЕННЫЕ ПОШЛИНЫ
        /// </summary>
        public RateType RateDuty { get; set; }

        /// <summary>
        /// АКЦИЗЫ
        /// Не из справочников
        /// </summary>
        public RateType RateExcise { get; set; }

        /// <summary>
        /// АКЦИЗЫ 2
        /// Не из справочников
        /// </summary>
        public RateType RateExcise2 { get; set; }


        /// <summary>
        /// Сбор за обеспечение использования таможенных процедур допустимых в отношении товаров, операций является переносом из справочников и не требует редактирования показателей
        /// Индикатор №29
        /// </summary>
        public RateType RateSafeDuty { get; set; }


        /// <summary>
        /// ПЕРИОД ДЕЙСТВИЯ МЕР АНТИДЕМПИНГОВОГО РЕГУЛИРОВАНИЯ – (ПИТ 20.1000034)
        /// РЕГИОНАЛЬНЫЙ СПЕЦИАЛЬНЫЙ ПОШЛИНЫ – ПИТ 20.1000042 – ВРЕМЕННЫЙ РЕЖИМ
        /// </summary>
        public RateType RateAntidemping { get; set; }

        /// <summary>
        /// СПЕЦИАЛЬНЫЕ ПОШЛИНЫ – ПИТ 20.1000032
        /// Не из справочников
        /// </summary>
        public RateType RateSpecial { get; set; }

        /// <summary>
        /// 28 -	Способ расчета сумму сборов
        /// </summary>
        public int SborMethod { get; set; }

        /// <summary>
        /// но лист 28.2
        /// </summary>
        public decimal SborMainSheet { get; set; }

        /// <summary>
        /// но лист 28.3
        /// </summary>
        public decimal SborAdditionalSheet { get; set; }

        /// <summary>
        /// Percent value, kept beside the main and additional sheet amounts.
        /// </summary>
        public decimal SborPercent { get; set; }

        /// <summary>
        /// МЕТОД РАСЧЕТА СБОРА – (нумерация постоянная, обмен не требуется)
        /// 28.1
        /// </summary>
        public string RateSborDisplay { get; set; }

        /// <summary>
        /// 6 -	Ставка налога на добавленную стоимость
        /// </summary>
        public decimal RateNDS { get; set; }

        /// <summary>
        /// Ad valorem duty indicator
        /// Индикатор адвалорной пошлины
        /// Не из справочников
        /// </summary>
        public bool DutyAdvalorIndicator { get; set; }

        /// <summary>
        /// Indicator of export duty
        /// Declarant`s indication mark
        /// Индикатор экспортной пошлины
        /// Не из справочников
        /// </summary>
        public bool ExpExciseIndicator { get; set; }

        /// <summary>
        /// Free string. Its format is not checked here.
        /// </summary>
        public string AdditionalCodes { get; set; }
    }
}
