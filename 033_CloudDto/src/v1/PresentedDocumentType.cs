using System;

namespace Cloud.Dto.v1
{
    /// <summary>
    /// Документы
    /// </summary>
    public class PresentedDocumentType
    {
        /// <summary>
        /// Код вида документа при таможенном декларировании (справочники ТО)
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
        public DateTime PrDocumentDate { get; set; }

        /// <summary>
        /// Код таможенного органа, выдавшего документ
        /// </summary>
        public string CustomsCode { get; set; }

        /// <summary>
        /// Код страны, органом которой выдан документ
        /// </summary>
        public string CountryCode { get; set; }

        /// <summary>
        /// Код производства товара в особых экономических зонах (справочники ТО)
        /// </summary>
        public string SpecialSimplifiedCode { get; set; }

        /// <summary>
        /// Дата начала производственных операций (неизменяемый)
        /// </summary>
        public DateTime DocumentBeginActionsDate { get; set; }

        /// <summary>
        /// Дата окончания производственных операций (неизменяемый)
        /// </summary>
        public DateTime DocumentEndActionsDate { get; set; }

        /// <summary>
        /// Дата представления недостающих документов
        /// </summary>
        public DateTime PresentingLackingDate { get; set; }

        /// <summary>
        /// Код вида временного ввоза (код из справочника)
        /// </summary>
        public string TemporaryImportCode { get; set; }

        /// <summary>
        /// Дата принятия на временное хранение в режиме ИМПОРТ
        /// </summary>
        public DateTime TemporaryStorageImportDate { get; set; }

        /// <summary>
        /// Код документа при уплате таможенных платежей (справочники ЕАЭС)
        /// </summary>
        public string CustomsPaymentModeCodeType { get; set; }

        /// <summary>
        /// Код Состояния товара (справочники ЕАЭС)
        /// </summary>
        public string SupplyStatus { get; set; }

        /// <summary>
        /// Таможенная стоимость раб/эл/металл
        /// </summary>
        public decimal ProcessingGoodsCost { get; set; }

        /// <summary>
        /// Признак указания сведений в разделе
        /// </summary>
        public int ProvidingIndicationMark { get; set; }

        /// <summary>
        /// Page number as a string, so leading zeros survive.
        /// </summary>
        public string TIRPageNumber { get; set; }

        /// <summary>
        /// Holder identifier as a string.
        /// </summary>
        public string TIRHolderID { get; set; }

        /// <summary>
        /// Регистрационный номер
        /// </summary>
        public string RegNumberDocument { get; set; }

        /// <summary>
        /// Порядковый номер услуги
        /// </summary>
        public string ConsignmentItemOrdinal { get; set; }


        /// <summary>
        /// Порядковый номер товара
        /// </summary>
        public string AppNumber { get; set; }

        /// <summary>
        /// Порядковый номер товара в лицензии
        /// </summary>
        public string GoodsNumericLic { get; set; }

        /// <summary>
        /// Период переработки товаров
        /// </summary>
        public DateTime ProcessingPeriod { get; set; }
    }
}
