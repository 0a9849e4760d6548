namespace Cloud.Dto.v1
{
    /// <summary>
    /// Length, width and height share the single Unit. Values default to 0 when absent, which
    /// cannot be told apart from a real zero.
    /// </summary>
    public class DimensionDetailsType
    {
        /// <summary>
        /// Длина
        /// </summary>
        public decimal Length { get; set; }

        /// <summary>
        /// Ширина
        /// </summary>
        public decimal Width { get; set; }

        /// <summary>
        /// Высота
        /// </summary>
        public decimal Height { get; set; }

        /// <summary>
        /// Единица измерения
        /// </summary>
        public UnitType Unit { get; set; }
    }
}
