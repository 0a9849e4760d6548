namespace BrokerDataClasses
{
    /// <summary>
    /// Транспортное средство графы 18/21: основное ТС или прицеп.
    /// Прицеп (TransportSign = false) ссылается на своё основное ТС по TransportIdentifier.
    /// Поля f* - значения без уведомления об изменении (копирование строк).
    /// </summary>
    public partial class TransportMeans
    {
        public string fTransportKindCode;
        public string fType;

        /// <summary>true - основное ТС, false - прицеп.</summary>
        public bool TransportSign { get; set; }

        public string TransportIdentifier { get; set; }

        /// <summary>Код вида ТС (справочник 58).</summary>
        public string TransportKindCode
        {
            get { return fTransportKindCode; }
            set { fTransportKindCode = value; DoPropertyChanged(nameof(TransportKindCode)); }
        }

        /// <summary>Наименование вида ТС (справочник 58).</summary>
        public string Type
        {
            get { return fType; }
            set { fType = value; DoPropertyChanged(nameof(Type)); }
        }
    }
}
