using System.Linq;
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
        /// Базовая ставка НДС на дату документа (G47Property.GetDefaultNDS) и её подпись для выбора ставки строки.
        /// </summary>
        public string BaseNdsLabel
        {
            get { return RateLabel(BaseNdsValue); }
        }

        /// <summary>
        /// Пониженная ставка НДС на дату документа: ставка кода ТН ВЭД товара для документов его графы 44
        /// (NdsRatesContext); нет такой - 0 и пустая подпись.
        /// </summary>
        public string ReducedNdsLabel
        {
            get { return ReducedNdsValue == 0m ? string.Empty : RateLabel(ReducedNdsValue); }
        }

        public decimal BaseNdsValue
        {
            get { return G47Property.GetDefaultNDS(DocDate); }
        }

        public decimal ReducedNdsValue
        {
            get
            {
                GTDGoody goody = GetParentObject<GTDGoody>();
                if (goody == null)
                    return 0m;
                string[] documentCodes = goody.g44?.List?.Select(d => d.DocumentCode).Where(c => !string.IsNullOrEmpty(c)).ToArray() ?? new string[0];
                RateInfo reduced = NdsRatesContext.GetReducedRate(DocDate, goody.g33, documentCodes);
                return reduced == null ? 0m : reduced.TaxAdvalor;
            }
        }

        private static string RateLabel(decimal rate)
        {
            return rate.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "%";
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
        /// Ставка НДС строки по умолчанию - базовая на дату документа.
        /// </summary>
        public void InitializeDefaultNdsRate()
        {
            NdsRate = BaseNdsValue;
        }
    }
}
