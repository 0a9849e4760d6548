namespace Cloud.Dto.v1
{
    /// <summary>
    /// Container Type
    /// </summary>
    public class GoodsContainerNumberType
    {
        /// <summary>
        /// Container Identificaror
        /// Идентификатор контейнера
        /// </summary>
        public string ContainerIdentificaror { set; get; }

        /// <summary>
        /// Код типа контейнера
        /// </summary>
        public string ContainerTypeCode { set; get; }

        /// <summary>
        /// Код типа длины контейнера
        /// </summary>
        public string ContainerLengthTypeCode { set; get; }

        /// <summary>
        /// Код типа размера контейнера
        /// </summary>
        public string ContainerHeightWidthTypeCode { get; set; }

        /// <summary>
        /// Индикатор заполнения контейнера
        /// </summary>
        public bool FullIndicator { get; set; }
    }
}
