namespace Cloud.Dto.v1
{
    /// <summary>
    /// A product line inside a processing condition. Used both for the processed product and for
    /// each waste or heel entry.
    /// </summary>
    public class GoodsConditionProductType
    {
        /// <summary>
        /// ТНВЭД
        /// </summary>
        public string GoodsTNVEDCode { get; set; }

        /// <summary>
        /// Наименование товара
        /// </summary>
        public string GoodsDescription { get; set; }

        /// <summary>
        /// Количество
        /// </summary>
        public QuantityType GoodsQuantity { get; set; }

        /// <summary>
        /// Вид сведений
        /// </summary>
        public int InformationKindCode { get; set; }
    }
}
