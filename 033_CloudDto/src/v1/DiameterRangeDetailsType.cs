namespace Cloud.Dto.v1
{
    /// <summary>
    /// Diameter range with one shared Unit. The code does not enforce Min &lt;= Max.
    /// </summary>
    public class DiameterRangeDetailsType
    {
        /// <summary>
        /// Минимальное значение диапазона диаметра
        /// </summary>
        public decimal MinRangeMeasure {  get; set; }

        /// <summary>
        /// Максимальное значение диапазона диаметра
        /// </summary>
        public decimal MaxRangeMeasure { get; set; }

        /// <summary>
        /// Единица измерения
        /// </summary>
        public UnitType Unit { get; set; }
    }
}
