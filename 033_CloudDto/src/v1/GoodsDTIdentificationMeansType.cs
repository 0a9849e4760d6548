namespace Cloud.Dto.v1
{
    /// <summary>
    /// Реквизит идентификации товара
    /// </summary>
    public class GoodsDTIdentificationMeansType
    {
        /// <summary>
        /// Отметка экспортера о неэкспортировании
        /// </summary>
        public bool NotExport { get; set; }

        /// <summary>
        /// Вид операции выпуска
        /// </summary>
        public string CIMMarkingCode { get; set; }

        /// <summary>
        /// Кол-во кодов
        /// </summary>
        public int CIMQuantity { get; set; }

        /// <summary>
        /// Способ передачи кодов маркировки
        /// </summary>
        public string InformationKindCode { get; set; }

        /// <summary>
        /// Диапазоны кодов маркировки из АТК
        /// </summary>
        public GoodsDTIdentificationMeansRangeType[] CodeRanges { get; set; }
    }
}
