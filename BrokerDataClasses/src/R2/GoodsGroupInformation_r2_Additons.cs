using System.Xml.Serialization;
namespace BrokerDataClasses.R2
{
    /// <summary>
    /// Сведения о транспортном средстве позиции описания товара (вторая редакция ДТ): объём и мощность двигателя,
    /// грузоподъёмность, пробег, идентификатор устройства вызова экстренных служб. Изменение объёма двигателя
    /// отмечается у позиции (EngineVolume_havechanged, прежний объём - old_EngineVolume_r2).
    /// </summary>
    public class GoodsGroupInformation_r2_Additons
    {
        private decimal fEngineVolumeMeasure;

        public GoodsGroupInformation_r2_Additons()
        {
        }

        public GoodsGroupInformation_r2_Additons(GoodsGroupInformation owner)
        {
            Owner = owner;
        }

        [XmlIgnore]
        public GoodsGroupInformation Owner { get; set; }

        public decimal EngineVolumeMeasure
        {
            get { return fEngineVolumeMeasure; }
            set
            {
                if (fEngineVolumeMeasure == value)
                {
                    return;
                }
                if (Owner != null && !Owner.EngineVolume_havechanged)
                {
                    Owner.old_EngineVolume_r2 = fEngineVolumeMeasure;
                    Owner.EngineVolume_havechanged = true;
                }
                fEngineVolumeMeasure = value;
            }
        }

        public decimal EngineMaxPowerMeasure { get; set; }

        public decimal TransportCarryingCapacityMeasure { get; set; }

        public decimal VehicleMileageMeasure { get; set; }

        public string EmergencyDeviceId { get; set; }
    }
}
