namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    public partial class PGCGoody
    {
        /// <summary>
        /// Товар расчёта обеспечения: графа 47 - строки расчёта обеспечения.
        /// </summary>
        public PGCGoody()
        {
            g47 = new G47PGC(this);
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

        /// <summary>
        /// Таможенная стоимость (гр. 45) товара декларации, по которой составлен расчёт (до корректировки).
        /// </summary>
        public decimal G45Prev { get; set; }
    }
}
