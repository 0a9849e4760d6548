using Sector.Core;

namespace BrokerDataClasses
{
    public partial class DocG40
    {
        public DocG40()
        {
        }

        public DocG40(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        /// <summary>Описание товара по документу.</summary>
        public string GoodDecscription { get; set; }

        /// <summary>Код таможенного органа.</summary>
        public string CodeCustom { get; set; }

        public string DocNumber { get; set; }

        /// <summary>Номер товара в документе.</summary>
        public string GoodNumber { get; set; }

        /// <summary>Количество в дополнительной единице и её код.</summary>
        public decimal QuantityCount { get; set; }

        public string QuantityCode { get; set; }

        public string DocName { get; set; }

        public string DocCode { get; set; }

        /// <summary>Код страны таможенного органа.</summary>
        public string CountryCustom { get; set; }

        /// <summary>Дополнительный состав (признак) документа.</summary>
        public string DopSostav { get; set; }

        /// <summary>Вычитаемая таможенная стоимость.</summary>
        public decimal CustomMinus { get; set; }

        public decimal CurEUR { get; set; }

        public decimal CurUSD { get; set; }

        /// <summary>Ставка НДС строки (выбранная базовая или пониженная).</summary>
        public decimal NdsRate { get; set; }

        /// <summary>
        /// Заглушка: подписи и значения базовой и пониженной ставок НДС на период документа задаются
        /// правилами расчёта платежей, которых в репозитории нет; подписи пусты, значения нулевые.
        /// </summary>
        public string BaseNdsLabel
        {
            get { return string.Empty; }
        }

        public string ReducedNdsLabel
        {
            get { return string.Empty; }
        }

        public decimal BaseNdsValue
        {
            get { return 0m; }
        }

        public decimal ReducedNdsValue
        {
            get { return 0m; }
        }

        /// <summary>
        /// Запоминает выбранную ставку НДС, не пересчитывая графу 47.
        /// </summary>
        public void UpdateNDSRateWithoutRecalcG47(decimal rate)
        {
            NdsRate = rate;
        }

        /// <summary>
        /// Сведений о свободной таможенной зоне строка не хранит, поэтому они всегда пусты.
        /// </summary>
        public bool IsEmptySTZ()
        {
            return true;
        }

        /// <summary>
        /// Ставит код и наименование документа по умолчанию.
        /// </summary>
        public void ApplyDefaultDocCode(string code, string name)
        {
            DocCode = code;
            DocName = name;
        }

        /// <summary>
        /// Заглушка: ставка НДС строки по умолчанию задаётся правилами расчёта платежей, которых в
        /// репозитории нет; вызов ничего не меняет.
        /// </summary>
        public void InitializeDefaultNdsRate()
        {
        }
    }
}
