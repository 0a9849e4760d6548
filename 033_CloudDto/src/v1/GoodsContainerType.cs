namespace Cloud.Dto.v1
{
    /// <summary>
    /// Container Type
    /// </summary>
    public class GoodsContainerType
    {
        /// <summary>
        /// Numbers of containers
        /// Количество контейнеров
        /// </summary>
        public int ContainerQuantity { get; set; }

        /// <summary>
        /// Sign Container
        /// Признак контейнера
        /// </summary>
        public string ContainerKind { set; get; }

        /// <summary>
        /// Null when omitted in JSON. ContainerQuantity is set separately and is not derived from
        /// this array's length.
        /// </summary>
        public GoodsContainerNumberType[] ContainerNumbers { get; set; }
    }
}
