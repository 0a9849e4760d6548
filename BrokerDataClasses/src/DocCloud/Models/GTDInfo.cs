using BrokerDataClasses.DTS2;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.PaymentGuaranteeCalculation;

namespace BrokerDataClasses.DocCloud.Models
{
    /// <summary>
    /// Декларация из облака с документами при ней (ДТС форм 1 и 2, КДТ, РОП); null - документа нет.
    /// </summary>
    public class GTDInfo
    {
        public GTD GTD { get; set; }

        public int Version { get; set; }

        public DTS.DTS1 DTS1 { get; set; }

        public DTSout_CUType DTS2 { get; set; }

        public KDTKTS.KDTKTS KDT { get; set; }

        public PGC PGC { get; set; }
    }
}
