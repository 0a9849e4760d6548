namespace BrokerDataClasses
{
    /// <summary>
    /// Транспортное средство графы 18/21: основное ТС или прицеп.
    /// Прицеп (TransportSign = false) ссылается на своё основное ТС по TransportIdentifier.
    /// </summary>
    public partial class TransportMeans
    {
        /// <summary>true - основное ТС, false - прицеп.</summary>
        public bool TransportSign { get; set; }

        public string TransportIdentifier { get; set; }

        /// <summary>Код вида ТС (справочник 58).</summary>
        public string TransportKindCode { get; set; }

        /// <summary>Наименование вида ТС (справочник 58).</summary>
        public string Type { get; set; }
    }
}
