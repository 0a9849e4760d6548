namespace Cloud.Dto.v1
{
    /// <summary>
    /// One range of marking codes, bounded by First and Last. The bounds are strings, so ordering
    /// and range size are not checked here.
    /// </summary>
    public class GoodsDTIdentificationMeansRangeType
    {
        /// <summary>
        /// Код маркировки первого КМ
        /// </summary>
        public string First { get; set; }

        /// <summary>
        /// Код маркировки последнего КМ
        /// </summary>
        public string Last { get; set; }

        /// <summary>
        /// Тип агрегации
        /// </summary>
        public string AggregationKindCode { get; set; }

        /// <summary>
        /// Вид информации
        /// </summary>
        public string IdentificationMeansKindCode { get; set; }

        /// <summary>
        /// Тег формата DataMatrix
        /// </summary>
        public string AIid { get; set; }

        /// <summary>
        /// Источник получения кода – АТК
        /// </summary>
        public bool IsATK { get; set; }
    }
}
