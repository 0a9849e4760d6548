namespace Cloud.Dto.v1
{
    /// <summary>
    /// Количество товаров в партии
    /// </summary>
    public class GoodsTraceabilityMeasureDetailsType
    {
        /// <summary>
        /// Количество товара, прослеживаемость которого обеспечивается с применением ОИ
        /// </summary>
        public decimal GoodsMeasure { get; set; }

        /// <summary>
        /// Единица измерения
        /// </summary>
        public UnitType Unit { get; set; }
    }
}
