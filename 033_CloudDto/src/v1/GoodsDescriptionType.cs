using System;

namespace Cloud.Dto.v1
{
    /// <summary>
    /// Описание товаров
    /// </summary>
    public class GoodsDescriptionType
    {
        /// <summary>
        /// Тип описания
        /// </summary>
        public GoodsDescriptionKind Kind { get; set; }

        /// <summary>
        /// Описания товаров (3.2-3.7)
        /// </summary>
        public string GoodsDescription { get; set; }

        /// <summary>
        /// Описания товаров из ТНВЭД (33.4-33.9)
        /// </summary>
        public string TnvedDescription { get; set; }

        /// <summary>
        /// Раздел "Сведения о группах товаров"
        /// </summary>
        public GoodsGroupInformationType[] GoodsGroupInformation { get; set; }

        /// <summary>
        /// Данные о РОИП
        /// </summary>
        public string IPORegistryNumber { get; set; }

        /// <summary>
        /// Код страны правообладателя
        /// </summary>
        public string RegistryOwnerCode { get; set; }

        /// <summary>
        /// Код страны производства товара
        /// </summary>
        public string RegistryCountryCode { get; set; }

        /// <summary>
        /// Наименование страны производства товара
        /// </summary>
        public string RegistryCountryName { get; set; }

        /// <summary>
        /// Фактическое количество
        /// </summary>
        public decimal QuantityFact { get; set; }

        /// <summary>
        /// Единица измерения фактического количества
        /// </summary>
        public UnitType QuantityFactUnit { get; set; }

        /// <summary>
        /// Стоимость материалов для изготовления
        /// </summary>
        public decimal MaterialCost { get; set; }

        /// <summary>
        /// Наименование нефтяных полей/месторождений
        /// </summary>
        public string OilField { get; set; }

        /// <summary>
        /// Номер контракта
        /// </summary>
        public string TNVEDContract { get; set; }

        /// <summary>
        /// №6(35) Срок поставки по контракту с
        /// </summary>
        public DateTime DeliveryTime { get; set; }

        /// <summary>
        /// №6(35) Срок поставки по контракту по
        /// </summary>
        public DateTime DeliveryTimeEND { get; set; }

        /// <summary>
        /// Количество товара, прослеживаемость которого обеспечивается с применением ОИ
        /// </summary>
        public GoodsTraceabilityMeasureDetailsType GoodsTraceabilityMeasureDetails { get; set; }

        /// <summary>
        /// Список кодов маркировки
        /// </summary>
        public GoodsDTIdentificationMeansType DTIdentificationMeans { get; set; }
    }
}
