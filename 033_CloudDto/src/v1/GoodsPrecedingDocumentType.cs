using System;

namespace Cloud.Dto.v1
{
    /// <summary>
    /// Документ по сег-ту
    /// </summary>
    public class GoodsPrecedingDocumentType
    {
        /// <summary>
        /// Код вида документа, представляемого при таможенном декларировании
        /// </summary>
        public string PrecedingDocumentModeCode { get; set; }

        /// <summary>
        /// Наименование документа
        /// </summary>
        public string PrecedingDocumentName { get; set; }

        /// <summary>
        /// Номер документа
        /// </summary>
        public string PrecedingDocumentNumber { get; set; }

        /// <summary>
        /// Дата выдачи
        /// </summary>
        public DateTime PrecedingDocumentDate { get; set; }

        /// <summary>
        /// Код таможенного органа, в котором представлялся документ
        /// </summary>
        public string PrecedingDocumentCustomsCode { get; set; }

        /// <summary>
        /// Код страны-отправителя документа
        /// </summary>
        public string CustomsCountryCode { get; set; }

        /// <summary>
        /// Порядковый номер по Списку
        /// </summary>
        public string PrecedingDocumentGoodsNumeric { get; set; }

        /// <summary>
        /// Код по ТН ВЭД
        /// </summary>
        public string PrcDocGoodsTNVEDCode { get; set; }

        /// <summary>
        /// Наименование товара
        /// </summary>
        public string GoodDecscription { get; set; }

        /// <summary>
        /// Стоимость товара по приходной таможенной декларации
        /// </summary>
        public decimal CustomsCost { get; set; }

        /// <summary>
        /// Вес нетто в приходной таможенной декларации
        /// </summary>
        public decimal NetWeight { get; set; }

        /// <summary>
        /// Количество в приходной таможенной декларации
        /// </summary>
        public decimal NetWeightQuantity { get; set; }

        /// <summary>
        /// Количество в единицах дополнительной единицы
        /// </summary>
        public QuantityType SupplementaryGoodsQuantity { get; set; }

        /// <summary>
        /// Списание стоимости
        /// </summary>
        public decimal CustomsCostWriteOff { get; set; }

        /// <summary>
        /// Flag only. This type does not compute anything from it.
        /// </summary>
        public bool CalculateEnabled { get; set; }

        /// <summary>
        /// Идентификационный номер услуги из другой ДТ
        /// </summary>
        public string AdditionalIdentifier { get; set; }

        /// <summary>
        /// Rate stored with the document; 0 when absent, so callers must not divide by it
        /// unchecked.
        /// </summary>
        public decimal USDRate { get; set; }

        /// <summary>
        /// Same default-to-0 rule as USDRate.
        /// </summary>
        public decimal EURRate { get; set; }
        
        /// <summary>
        /// На справедливой стоимости
        /// </summary>
        public decimal SelectedNdsRateValue { get; set; }

        /// <summary>
        /// Наличие соединенной строки в декларации «На справедливой стоимости»
        /// </summary>
        public bool HasSelectedNdsRate { get; set; }
    }
}
