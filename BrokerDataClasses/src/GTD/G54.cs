using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графы 50-54: декларант, представитель, доверенность.
    /// </summary>
    public partial class G54 : Sector.Core.SaveObject
    {
        public DateTime ExecutionDate { get; set; }

        /// <summary>Место составления и код железнодорожной станции.</summary>
        public string ExecutionPlace { get; set; }

        public string RailwayStationCode { get; set; }

        public DateTime AuthoritesDocumentDate { get; set; }

        public DateTime AuthoritesDocumentComplationAuthorityDate { get; set; }

        public string CustomsRepresCertificateNumber { get; set; }

        /// <summary>Дата свидетельства о включении в реестр таможенных представителей.</summary>
        public DateTime CustomsRepresCertificateDate { get; set; }

        public string CustomsRepresCertificateBIN { get; set; }

        public ITN CustomsRepresCertificateITN { get; set; } = new ITN();
    }
}
