using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графа 53 ТД по решению 2: таможня назначения, место доставки и документ УЭО.
    /// </summary>
    public class G53_r2 : SaveObject
    {
        public G53_r2()
        {
            Address = new Address(this);
        }

        public string CustomsOfficeCode { get; set; }

        public string CustomsOfficeName { get; set; }

        public string CustomsOfficeCountryCode { get; set; }

        public string RailwayStationCode { get; set; }

        /// <summary>Номер зоны таможенного контроля.</summary>
        public string CustomsControlZoneId { get; set; }

        /// <summary>Вид документа (код).</summary>
        public string DocKindCode { get; set; }

        /// <summary>Номер свидетельства УЭО (в реестре).</summary>
        public string RegistrationNumberId { get; set; }

        /// <summary>Страна, выдавшая документ.</summary>
        public string DocUnifiedCountryCode { get; set; }

        /// <summary>Признак переоформления.</summary>
        public string ReregistrationCode { get; set; }

        /// <summary>Вид реестра УЭО.</summary>
        public string AEORegistryKindCode { get; set; }

        public Address Address { get; set; }

        /// <summary>Графа одной строкой для формы.</summary>
        public string StringValue { get; set; }

        public void ReCalcStringValue()
        {
            StringValue = TDText.Join(CustomsOfficeCode, CustomsOfficeName, CustomsOfficeCountryCode, RailwayStationCode, CustomsControlZoneId);
            DoPropertyChanged(nameof(StringValue));
        }
    }
}
