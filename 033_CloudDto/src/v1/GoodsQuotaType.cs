namespace Cloud.Dto.v1
{
    /// <summary>
    /// Информация о квотировании
    /// </summary>
    public class GoodsQuotaType
    {
        /// <summary>
        /// Кол-во единиц товара
        /// </summary>
        public double QuotaCurrencyQuantity { get; set; }

        /// <summary>
        /// Код валюты лицензии
        /// </summary>
        public string QuotaCurrencyCode { get; set; }

        /// <summary>
        /// Буквенный код валюты ставки из классификатора валют
        /// </summary>
        public string QuotaCurrencyLatCode { get; set; }

        /// <summary>
        /// Количество товара в едином свидетельстве
        /// </summary>
        public decimal Rest4WriteoffCurrency { get; set; }

        /// <summary>
        /// Наименование валюты
        /// </summary>
        public string QuotaCurrencyName { get; set; }

        /// <summary>
        /// Quota quantity with its unit; null when absent.
        /// </summary>
        public QuantityType ProductQuantityQuota { get; set; }

        /// <summary>
        /// Количество товара в дополнительной единице измерения
        /// </summary>
        public QuantityType SupplementaryGoodsQuantity { get; set; }
    }
}
