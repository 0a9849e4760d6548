namespace BrokerDataClasses.KDTKTS
{
    public partial class KDTKTSGoody
    {
        /// <summary>
        /// Таможенная стоимость (гр. 45) до корректировки.
        /// </summary>
        public decimal G45Prev { get; set; }

        /// <summary>
        /// Фактурная стоимость (гр. 42) до корректировки.
        /// </summary>
        public decimal g42_prev { get; set; }

        /// <summary>
        /// Вес нетто (гр. 38) до корректировки.
        /// </summary>
        public decimal g38_prev { get; set; }

        /// <summary>
        /// Код товара по ТН ВЭД (гр. 33).
        /// </summary>
        public string GoodsTNVEDCode
        {
            get { return g33; }
        }
    }
}
