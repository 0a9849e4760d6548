namespace Cloud.Dto.v1
{
    /// <summary>
    /// Volumes are plain decimals with no unit member of their own. Allowance and deviation reuse
    /// DimensionDetailsType.
    /// </summary>
    public class WoodDescriptionDetailsType
    {
        /// <summary>
        /// Объем товара
        /// </summary>
        public decimal VolumeMeasure { get; set; }

        /// <summary>
        /// Фактический объем товара в группе
        /// </summary>
        public decimal FactVolumeMeasure { get; set; }

        /// <summary>
        /// Ассортимент пиломатериалов
        /// </summary>
        public string ProductSortName { get; set; }

        /// <summary>
        /// Размер назначения
        /// </summary>
        public DimensionDetailsType AllowanceDetails { get; set; }

        /// <summary>
        /// Размер отклонения
        /// </summary>
        public DimensionDetailsType DeviationDetails { get; set; }

        /// <summary>
        /// Диаметр
        /// </summary>
        public DiameterRangeDetailsType DiameterRangeDetails { get; set; }
    }
}
