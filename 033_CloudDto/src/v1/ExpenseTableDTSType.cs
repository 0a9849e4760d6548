namespace Cloud.Dto.v1
{
    /// <summary>
    /// Начисления к уплате б/ссылки
    /// </summary>
    public class ExpenseTableDTSType
    {
        /// <summary>
        /// Currency for the DTS; null when absent.
        /// </summary>
        public CurrencyInfoType Currency { get; set; }

        /// <summary>
        /// 7-A гр
        /// </summary>
        public bool Column7A { get; set; }

        /// <summary>
        /// 7-Б гр
        /// </summary>
        public bool Column7B { get; set; }

        /// <summary>
        /// 7-B гр
        /// </summary>
        public bool Column7C { get; set; }

        /// <summary>
        /// CD строки 9 целиком скрывается
        /// </summary>
        public string Column7CDescription { get; set; }

        /// <summary>
        /// 8-А гр
        /// </summary>
        public bool Column8A { get; set; }

        /// <summary>
        /// 8-Б гр
        /// </summary>
        public bool Column8B { get; set; }

        /// <summary>
        /// CD вкладки сведения об ограничении стоимости сделки
        /// </summary>
        public string LimitationDescription { get; set; }

        /// <summary>
        /// 9-A гр
        /// </summary>
        public bool Column9A { get; set; }

        /// <summary>
        /// 9-Б гр
        /// </summary>
        public bool Column9B { get; set; }

        /// <summary>
        /// 9-В гр
        /// </summary>
        public bool Column9C { get; set; }

        /// <summary>
        /// CD строки 14 целиком скрывается
        /// </summary>
        public string PaymentDescription { get; set; }

        /// <summary>
        /// CD строки 16 целиком скрывается
        /// </summary>
        public string PaymentConditionDescription { get; set; }

        /// <summary>
        /// 17 графу строки 21 целиком скрывается
        /// </summary>
        public string Column17 { get; set; }

        /// <summary>
        /// 18 графу строки 21 целиком скрывается
        /// </summary>
        public string Column18 { get; set; }

        /// <summary>
        /// 14 графу вкладка Документы целиком скрывается
        /// </summary>
        public DTSInvoiceDocumentype[] InvoiceDocuments { get; set; }
    }

    /// <summary>
    /// Invoice document row. It repeats the first fields of PresentedDocumentType under the same
    /// names.
    /// </summary>
    public class DTSInvoiceDocumentype
    {
        /// <summary>
        /// 14 графу вкладка Документы
        /// </summary>
        public string PresentedDocumentModeCode { get; set; }

        /// <summary>
        /// Наименование документа
        /// </summary>
        public string PrDocumentName { get; set; }

        /// <summary>
        /// Номер предъявляемого документа
        /// </summary>
        public string PrDocumentNumber { get; set; }

        /// <summary>
        /// Дата выдачи документа
        /// </summary>
        public System.DateTime PrDocumentDate { get; set; }

    }
}
