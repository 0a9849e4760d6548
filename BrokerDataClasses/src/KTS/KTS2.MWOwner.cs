using System;

namespace BrokerDataClasses.KTS
{
    public partial class KTS2
    {
        /// <summary>
        /// ID декларации, к которой относится документ.
        /// </summary>
        [Sector.Core.NeedSave]
        public Guid OwnerID { get; set; }

        /// <summary>
        /// Курсы валют документа.
        /// </summary>
        public CurrencyList CurrencyList { get; set; } = new CurrencyList();
    }
}
