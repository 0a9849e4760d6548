namespace Cloud.Dto.v1
{
    /// <summary>
    /// Информация об акцизных марках
    /// </summary>
    public class GoodsExciseType
    {
        /// <summary>
        /// Серия
        /// </summary>
        public string ExciseSerieses { get; set; }

        /// <summary>
        /// Первый номер
        /// </summary>
        public string ExciseFirstNumber { get; set; }

        /// <summary>
        /// Последний номер
        /// </summary>
        public string ExciseLastNumber { get; set; }

        /// <summary>
        /// Количество акцизных марок
        /// </summary>
        public string ExciseQuantity { get; set; }
    }
}
