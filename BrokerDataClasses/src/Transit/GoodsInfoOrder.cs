namespace BrokerDataClasses
{
    /// <summary>
    /// Порядок полей описания товара (графа 31.1) для кода ТН ВЭД: номер позиции каждого поля.
    /// Заглушка: правило, по которому порядок берётся из заполненной строки и где он хранится,
    /// в первом коммите отсутствует; позиции - порядок полей на форме, Save ничего не меняет.
    /// </summary>
    public class GoodsInfoOrder
    {
        public string Tnved { get; set; }

        public int Manufacturer { get; set; } = 1;

        public int TradeMark { get; set; } = 2;

        public int GoodsMark { get; set; } = 3;

        public int GoodsModel { get; set; } = 4;

        public int GoodsMarking { get; set; } = 5;

        public int GoodsStandard { get; set; } = 6;

        public int GoodsSort { get; set; } = 7;

        public int WoodSortiment { get; set; } = 8;

        public int WoodKind { get; set; } = 9;

        public int Dimensions { get; set; } = 10;

        public int Quantity { get; set; } = 11;

        /// <summary>
        /// Запоминает порядок полей по строке описания (заглушка: порядок не меняется).
        /// </summary>
        public void Save(GoodsGroupInformation information)
        {
        }
    }
}
