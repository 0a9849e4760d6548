namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    public partial class PGCGoody
    {
        public PGCGoody()
        {
        }

        public PGCGoody(PGC pgc)
            : this()
        {
            MainObject = pgc;
        }
    }
}
