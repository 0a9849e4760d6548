namespace Cloud.Dto.v1
{
    /// <summary>
    /// One packing entry. It is reused for packages, pallets, consumer packs and cargo in
    /// GoodsPackagingType.
    /// </summary>
    public class PackingInformationType
    {
        /// <summary>
        /// Количество мест
        /// </summary>
        public int Quantity { get; set; }

        /// <summary>
        /// Код вида упаковки
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Описание упаковки
        /// </summary>
        public string Description { get; set; }
    }
}
