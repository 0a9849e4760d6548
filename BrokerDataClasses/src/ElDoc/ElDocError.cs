namespace BrokerDataClasses.ElDoc
{
    /// <summary>
    /// Ошибка формирования электронной копии: элемент шаблона, значение для которого не найдено.
    /// </summary>
    public class ElDocError
    {
        public string Message { get; set; }

        /// <summary>
        /// Номер товара (с 1), к которому относится ошибка; 0 — документ.
        /// </summary>
        public int GoodNum { get; set; }

        /// <summary>
        /// Элемент шаблона.
        /// </summary>
        public string Component { get; set; }
    }
}
