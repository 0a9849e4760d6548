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

        /// <summary>
        /// Графа 45а: виды корректировки, поля через "/".
        /// </summary>
        public string G45a { get; set; }
    }
}
