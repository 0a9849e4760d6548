namespace Cloud.Dto.v1
{
    /// <summary>
    /// Transport data. Country names sit beside codes and are not derived from them here.
    /// </summary>
    public class ConsigmentType
    {
        /// <summary>
        /// String, not bool, so values beyond yes/no are possible.
        /// </summary>
        public string ContainerIndicator { get; set; }
        /// <summary>
        /// Code of the dispatch country.
        /// </summary>
        public string DispatchCountryCode { get; set; }

        /// <summary>
        /// Name of the dispatch country.
        /// </summary>
        public string DispatchCountryName { get; set; }
        /// <summary>
        /// Code of the destination country.
        /// </summary>
        public string DestinationCountryCode { get; set; }
        /// <summary>
        /// Name of the destination country.
        /// </summary>
        public string DestinationCountryName { get; set; }

        /// <summary>
        /// Таможни на границах (нумерация постоянная, обмен не требуется)
        /// Для продвинутого режима двойной переоформление
        /// </summary>
        public BorderCustomsOfficeType[] BorderCustomsOffice { get; set; }

        /// <summary>
        /// ТС на дату отправления и прибытия (нумерация постоянная, обмен не требуется)
        /// Когда выбран 3.1
        /// </summary>
        public TransportType DepartureArrivalTransport { get; set; }

        /// <summary>
        /// ТС, пересекающих границу при убытии из РК (нумерация постоянная, обмен не требуется)
        /// Когда выбран 3.2
        /// </summary>
        public TransportType BorderTransport { get; set; }
    }
}
