namespace Cloud.Dto.v1
{
    /// <summary>
    /// Таможенные процедуры
    /// </summary>
    public class GoodsProcedureType
    {
        /// <summary>
        /// Код таможенного режима 
        /// </summary>
        public string MainCustomsModeCode { get; set; }

        /// <summary>
        /// Код предшествующего таможенного режима 
        /// </summary>
        public string PrecedingCustomsModeCode { get; set; }

        /// <summary>
        /// Признак перемещения товаров помимо их процедуры таможенного контроля
        /// </summary>
        public string GoodsTransferFeature { get; set; }
    }
}
