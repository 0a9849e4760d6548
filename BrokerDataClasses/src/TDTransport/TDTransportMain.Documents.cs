using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using BrokerDataClasses.Spr;

namespace BrokerDataClasses.TDTransport
{
    /// <summary>
    /// Графы декларации на транспортные средства, которые правит её страница (Broker.TransportDecl.TransportMain).
    /// </summary>
    public partial class TDTransportMain
    {
        private Carrier fCarrier;
        private Route fRoute;
        private CrewInfo fCrewInfo;
        private OperatingEquipment fOperatingEquipment;

        /// <summary>Графа 4: перевозчик.</summary>
        public Carrier Carrier
        {
            get { return fCarrier ?? (Carrier = new Carrier()); }
            set { fCarrier = Attach(fCarrier, value ?? new Carrier()); }
        }

        /// <summary>Графа 5: рейс и места назначения.</summary>
        public Route Route
        {
            get { return fRoute ?? (Route = new Route()); }
            set { fRoute = Attach(fRoute, value ?? new Route()); }
        }

        /// <summary>Графа 6: экипаж.</summary>
        public CrewInfo CrewInfo
        {
            get { return fCrewInfo ?? (CrewInfo = new CrewInfo()); }
            set { fCrewInfo = Attach(fCrewInfo, value ?? new CrewInfo()); }
        }

        /// <summary>Графа 10: запасные части и оборудование.</summary>
        public OperatingEquipment OperatingEquipment
        {
            get { return fOperatingEquipment ?? (OperatingEquipment = new OperatingEquipment()); }
            set { fOperatingEquipment = Attach(fOperatingEquipment, value ?? new OperatingEquipment()); }
        }

        /// <summary>Графа 3: транспортные средства.</summary>
        public BindingList<TransportMeans> Vehicle { get; set; } = new BindingList<TransportMeans>();

        /// <summary>Код вида транспорта.</summary>
        public string TransportModeCode { get; set; }

        /// <summary>Перевозятся пассажиры, их число; припасы; товары.</summary>
        public bool Passengers { get; set; }

        public int? PassQuantity { get; set; }

        public bool Provision { get; set; }

        public bool GoodsInfo { get; set; }

        /// <summary>Цель перемещения (справочник целей).</summary>
        public string Purpose { get; set; }

        /// <summary>Дополнительные сведения.</summary>
        public string MoreInformation { get; set; }

        /// <summary>Таможенные представители, которых показывает страница.</summary>
        [XmlIgnore]
        public IReadOnlyList<sprParticipantsVEDRec> CustomsDelegateList
        {
            get { return CustomsDelegates; }
        }
    }
}
