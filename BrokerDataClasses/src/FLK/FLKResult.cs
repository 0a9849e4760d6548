namespace BrokerDataClasses
{
    /// <summary>
    /// Одна ошибка, найденная проверкой ФЛК.
    /// </summary>
    public class FLKResult
    {
        public string Description { get; set; }

        public FLKErrorType ErrorType { get; set; }

        public FLKStatus Status { get; set; }

        public PlaceLocation PlaceLocation { get; set; }

        public string GraphName { get; set; }

        public Box Box { get; set; }

        /// <summary>
        /// Номер товара (0 - ошибка по документу).
        /// </summary>
        public int GoodyIndex { get; set; }

        public bool IsListGoodys { get; set; }

        public string TNVED { get; set; }
    }
}
