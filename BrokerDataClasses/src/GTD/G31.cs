/*
 * Holds the parts of box 31 as sub-objects that all start non-null, plus two quantities. Count1 is
 * the only member with logic: it refills itself from the goods part when the kind is Avto.
 */
using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 31: описание товара.
    /// </summary>
    public partial class G31
    {
        public bool Auto { get; set; }

        public decimal StoimSyr { get; set; }

        public DateTime StartDate317 { get; set; }

        public GoodsGroupDescription GoodsGroupDescription { get; set; } = new GoodsGroupDescription();

        public G31_10 G31_10 { get; set; } = new G31_10();

        public GoodsPacking GoodsPacking { get; set; } = new GoodsPacking();

        public Containers Containers { get; set; } = new Containers();

        public Excise Excise { get; set; } = new Excise();

        public GoodsItemDeliveryTerms2 GoodsItemDeliveryTerms2 { get; set; } = new GoodsItemDeliveryTerms2();

        public GoodsCondition GoodsCondition { get; set; } = new GoodsCondition();

        public GoodsSTZType GoodsSTZ { get; set; } = new GoodsSTZType();

        private GoodsQuantity fCount1 = new GoodsQuantity();

        /// <summary>
        /// Количество товара; у транспортных средств (Avto) - сумма объёмов двигателей позиций
        /// товарной части в см3, взятая при чтении.
        /// </summary>
        public GoodsQuantity Count1
        {
            get
            {
                // Recomputed on every read, so a QuantityGoods value set earlier is overwritten.
                // For example, engine volumes "1500" and "2000" give 3500 with unit "111", and
                // entries that fail to parse are skipped.
                if (GoodyKindMode == G31GoodyKindMode.Avto)
                {
                    FillEngineVolumeSum(fCount1);
                }
                return fCount1;
            }
            // The assigned object is the one refilled on later reads. A null passes through,
            // because the fill returns early on null.
            set { fCount1 = value; }
        }

        public GoodsQuantity Count2 { get; set; } = new GoodsQuantity();
    }
}
