namespace Cloud.Dto.v1
{
    /// <summary>
    /// Информация из ДТС-1
    /// </summary>
    public class GoodsSTZType
    {
        /// <summary>
        /// Property name keeps its spelling; renaming it changes the JSON key.
        /// </summary>
        public string GoodDecscription { get; set; }

        /// <summary>
        /// Quantity in the supplementary unit.
        /// </summary>
        public QuantityType SupplementaryQuantity { get; set; }
    }
}
