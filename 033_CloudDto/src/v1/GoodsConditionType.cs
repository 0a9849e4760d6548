namespace Cloud.Dto.v1
{
    /// <summary>
    /// Conditions for processing goods. Rate and method values are free strings, so no numeric
    /// range is enforced here. Absent arrays deserialize as null, not empty.
    /// </summary>
    public class GoodsConditionType
    {
        /// <summary>
        /// Доля выхода (%)
        /// </summary>
        public string RateOutputGoods { get; set; }

        /// <summary>
        /// Метод идентификации
        /// </summary>
        public string GoodsIdentificationMethod { get; set; }

        /// <summary>
        /// Заменитель
        /// </summary>
        public string Substitute { get; set; }

        /// <summary>
        /// Обрабатываемая продукция
        /// </summary>
        public GoodsConditionProductType ProcessingProduct { get; set; }

        /// <summary>
        /// Отходы
        /// </summary>
        public GoodsConditionProductType[] WasteProducts { get; set; }

        /// <summary>
        /// Text form kept next to WasteProducts. Nothing in this type keeps the two in step, so a
        /// writer must update both.
        /// </summary>
        public string WasteProductsStringValue { get; set; }

        /// <summary>
        /// Остатки
        /// </summary>
        public GoodsConditionProductType[] Heels { get; set; }

        /// <summary>
        /// Text form kept next to Heels. As with WasteProductsStringValue, nothing here syncs it
        /// with the array.
        /// </summary>
        public string HeelsStringValue { get; set; }

        /// <summary>
        /// Метод выполнения операции
        /// </summary>
        public string ProcessingOperationMethod { get; set; }

        /// <summary>
        /// Субъект, выполняющий операцию
        /// </summary>
        public OrganizationType ProcessingSubjectDetails { get; set; }

        /// <summary>
        /// Территория (акватория) выполнения операции
        /// </summary>
        public string ProcessingPlaceName { get; set; }

        /// <summary>
        /// Адрес
        /// </summary>
        public AddressType ProcessingAddress { get; set; }
    }
}
