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

        public DateTime AuthoritesDocumentDate { get; set; }

        public DateTime AuthoritesDocumentComplationAuthorityDate { get; set; }

        public string CustomsRepresCertificateNumber { get; set; }

        public string CustomsRepresCertificateBIN { get; set; }

        public ITN CustomsRepresCertificateITN { get; set; } = new ITN();
    }
}
