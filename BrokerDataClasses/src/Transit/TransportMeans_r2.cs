using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Транспортное средство графы 18/21 ТД по решению 2; MainObject - декларация.
    /// </summary>
    public class TransportMeans_r2 : SaveObject
    {
        public TransportMeans_r2()
        {
        }

        public TransportMeans_r2(SaveObject owner)
        {
            MainObject = owner;
        }

        /// <summary>Код вида транспорта (ГСТП).</summary>
        public string UnifiedTransportModeCode { get; set; }

        /// <summary>Регистрационный номер.</summary>
        public string TransportMeansRegId { get; set; }

        /// <summary>Идентификационный номер (VIN).</summary>
        public string VehicleId { get; set; }

        /// <summary>Код типа транспортного средства (ОКТС).</summary>
        public string TransportTypeCode { get; set; }

        /// <summary>Код марки.</summary>
        public string VehicleMakeCode { get; set; }

        public string VehicleModelName { get; set; }

        /// <summary>Номер документа о регистрации.</summary>
        public string DocId { get; set; }

        /// <summary>Страна регистрации.</summary>
        public CodeInfo RegistrationNationalityCountry { get; set; } = new CodeInfo();

        public virtual bool IsEmpty()
        {
            return string.IsNullOrEmpty(UnifiedTransportModeCode) && string.IsNullOrEmpty(TransportMeansRegId) && string.IsNullOrEmpty(VehicleId)
                && string.IsNullOrEmpty(TransportTypeCode) && string.IsNullOrEmpty(VehicleMakeCode) && string.IsNullOrEmpty(VehicleModelName)
                && string.IsNullOrEmpty(DocId) && string.IsNullOrEmpty(RegistrationNationalityCountry.Code);
        }
    }
}
