using System;
using Sector.Core;

namespace BrokerDataClasses.OTR_DTS1
{
    /// <summary>
    /// Документ графы 6 ДТС-1.
    /// </summary>
    public class G6_item : SaveObject
    {
        public G6_item(Dts1 owner)
        {
            MainObject = owner;
        }

        public string PrDocumentCode { get; set; }

        public string PrDocumentName { get; set; }

        public string PrDocumentNumber { get; set; }

        public DateTime DocumentDate { get; set; }
    }
}
