using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    /// <summary>
    /// Wood volume details for one goods line. Both volumes are decimal, so a missing JSON value
    /// reads as 0, which cannot be told apart from a declared zero volume. The nested detail
    /// objects stay null when their keys are absent.
    /// </summary>
    public class WoodDescriptionDetails
    {

        /// <summary>
        /// Таблица 1.1
        /// </summary> 
        [JsonPropertyName("volume_measure")]
        public decimal VolumeMeasure { get; set; }

        /// <summary>
        /// Таблица 1
        /// </summary> 
        [JsonPropertyName("fact_volume_measure")]
        public decimal FactVolumeMeasure { get; set; }

        /// <summary>
        /// Таблица 1.1.1 Название товарного сорта
        /// </summary> 
        [JsonPropertyName("product_sort_name")]
        public string ProductSortName { get; set; }

        /// <summary>
        /// Таблица 1.1.3 Детали Припуска
        /// </summary> 
        [JsonPropertyName("allowance_details")]
        public DimensionDetails AllowanceDetails { get; set; }

        /// <summary>
        /// Таблица 1.1.4 Детали Отклонения
        /// </summary> 
        [JsonPropertyName("deviation_details")]
        public DimensionDetails DeviationDetails { get; set; }

        /// <summary>
        /// Таблица 1.1.7 Детали диапазона
        /// </summary> 
        [JsonPropertyName("diameter_range_details")]
        public DiameterRangeDetails DiameterRangeDetails { get; set; }
    }
}
