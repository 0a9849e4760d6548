/*
 * Holds the forms opened alongside a declaration so they sync and save with it; the references are
 * set once in the constructor and never change.
 */
using BrokerDataClasses.DTS2;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.KTS;
using BrokerDataClasses.PaymentGuaranteeCalculation;

namespace BrokerDataClasses.DocSync
{
    /// <summary>
    /// Формы, открытые вместе с декларацией: синхронизируются и сохраняются вместе с ней.
    /// </summary>
    public partial class DeclarationSyncContext
    {
        /// <summary>
        /// Any argument may be null; NoContext passes null for all five.
        /// </summary>
        public DeclarationSyncContext(DTS.DTS dts1, DTSout_CUType dts2, KDTKTS.KDTKTS kdt, PGC pgc, KTS2 kts)
        {
            RelationDTS1 = dts1;
            RelationDTS2 = dts2;
            RelationKDT = kdt;
            RelationPGC = pgc;
            RelationKTS = kts;
        }

        public DTS.DTS RelationDTS1 { get; }

        public DTSout_CUType RelationDTS2 { get; }

        public KDTKTS.KDTKTS RelationKDT { get; }

        public PGC RelationPGC { get; }

        public KTS2 RelationKTS { get; }
    }
}
