using System;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    public partial class sprParticipantsVEDRec
    {
        /// <summary>Номер свидетельства уполномоченного экономического оператора (вкладка «УЭО»).</summary>
        [NeedSave]
        public string UEONumber { get; set; }

        /// <summary>Документ СЭЗ (1): документ с кодом 08034 в графе 44.</summary>
        [NeedSave]
        public string DocName34 { get; set; }

        [NeedSave]
        public string DocNumber34 { get; set; }

        [NeedSave]
        public DateTime DocDate34 { get; set; }

        /// <summary>Документ СЭЗ (2): документ с кодом 08035 в графе 44.</summary>
        [NeedSave]
        public string DocName35 { get; set; }

        [NeedSave]
        public string DocNumber35 { get; set; }

        [NeedSave]
        public DateTime DocDate35 { get; set; }
    }
}
