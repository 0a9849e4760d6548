namespace Broker
{
    public partial class SelectSborWin
    {
        /// <summary>
        /// The fee choice for a guarantee calculation (PGC): applied to its goods through the declaration
        /// that shares them.
        /// </summary>
        public SelectSborWin(BrokerDataClasses.PaymentGuaranteeCalculation.PGC pgc, string v) : this(pgc.AsDeclaration(), v)
        {
        }
    }
}
