/*
 * Carries one declaration and its optional related documents to MakeReservCopy. That method
 * serializes each non-null member and reads each null one from the database, and it uses fData's
 * NumID and ID throughout.
 */
using BrokerDataClasses;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DTS2;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.KTS;
using BrokerDataClasses.PaymentGuaranteeCalculation;

namespace Broker.Services
{
    using DTS = BrokerDataClasses.DTS.DTS;
    using GTD = BrokerDataClasses.GTD;
    using KDT = BrokerDataClasses.KDT.KDT;
    using PGC = BrokerDataClasses.PaymentGuaranteeCalculation.PGC;

    public class DocDTO
    {
        public GTD fData { get; set; }
        /// <summary>
        /// When both fDTS and fDTS2 are set, MakeReservCopy serializes only fDTS.
        /// </summary>
        public DTS fDTS { get; set; }
        public DTSout_CUType fDTS2 { get; set; }
        public KTS2 fKTS { get; set; }
        public KDT fKDT { get; set; }
        public PGC fPGC { get; set; }
    }
}
