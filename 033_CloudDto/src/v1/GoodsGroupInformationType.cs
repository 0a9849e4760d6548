using System;

namespace Cloud.Dto.v1
{
    /// <summary>
    /// One goods group within a goods description. It carries generic goods data, vehicle data and
    /// wood data side by side.
    /// </summary>
    public class GoodsGroupInformationType
    {
        /// <summary>
        /// Описание товаров в группе
        /// </summary>
        public string GoodsDescription { get; set; }

        /// <summary>
        /// Коды ТНВЭД товаров, включенных в группу
        /// </summary>
        public string RKTNVED { get; set; }

        /// <summary>
        /// Наименование изготовителя (производителя)
        /// </summary>
        public string Manufacturer { get; set; }

        /// <summary>
        /// Дата производства/изготовления
        /// </summary>
        public DateTime DateIssue { get; set; }

        /// <summary>
        /// Торговая марка
        /// </summary>
        public string TradeMark { get; set; }

        /// <summary>
        /// Название (обозначение) группы
        /// </summary>
        public string GoodsMark { get; set; }

        /// <summary>
        /// Наименование (обозначение) модели
        /// </summary>
        public string GoodsModel { get; set; }

        /// <summary>
        /// Артикул товара и (или) маркировка
        /// </summary>
        public string GoodsMarking { get; set; }

        /// <summary>
        /// Серийный номер
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Обозначения стандарта
        /// </summary>
        public string GoodsStandard { get; set; }

        /// <summary>
        /// Сорт товара
        /// </summary>
        public string GoodsSort { get; set; }

        /// <summary>
        /// Сортамент пиломатериалов
        /// </summary>
        public string WoodSortiment { get; set; }

        /// <summary>
        /// Вид древесины
        /// </summary>
        public string WoodKind { get; set; }

        /// <summary>
        /// Размеры товара в группе
        /// </summary>
        public string Dimensions { get; set; }

        /// <summary>
        /// Количество товаров в группе
        /// </summary>
        public QuantityType GoodsGroupQuantity { get; set; }

        /// <summary>
        /// Стоимость товара по счету иностранного контрагента
        /// </summary>
        public decimal InvoiceCost { get; set; }

        /// <summary>
        /// Признак того, что изготовитель легкового автомобиля является субъектом обрабатывающей промышленности
        /// </summary>
        public bool PowerIndicator { get; set; }

        /// <summary>
        /// Признак прицепа/полуприцепа
        /// </summary>
        public bool MarkIndicator { get; set; }

        /// <summary>
        /// Признак шасси
        /// </summary>
        public bool ModelIndicator { get; set; }

        /// <summary>
        /// Код марки легкового автомобиля
        /// </summary>
        public string MarkCode { get; set; }

        /// <summary>
        /// Объем двигателя
        /// </summary>
        public string EngineVolumeQuanity { get; set; }

        /// <summary>
        /// VIN код автомобиля
        /// </summary>
        public string VINID { get; set; }

        /// <summary>
        /// Номер кузова
        /// </summary>
        public string BodyID { get; set; }

        /// <summary>
        /// Номер двигателя
        /// </summary>
        public string EngineID { get; set; }

        /// <summary>
         /// Номер шасси (рамы)
         /// </summary>
        public string ChassisID { get; set; }

        /// <summary>
        /// Код кабины
        /// </summary>
        public string CabID { get; set; }

        /// <summary>
        /// Номер документа о стоимости автомобильного транспорта
        /// </summary>
        public string IdentityCardNumber { get; set; }

        /// <summary>
        /// Балансовая (остаточная) стоимость транспортного средства
        /// </summary>
        public decimal CarCost { get; set; }

        /// <summary>
        /// Мощность легкового автомобиля (кВт)
        /// </summary>
        public double PowerWeightQuanity { get; set; }

        /// <summary>
        /// Наименование единицы мощности автомобиля
        /// </summary>
        public string PowerUnitName { get; set; }

        /// <summary>
        /// Пробег автомотранспортного средства (в километрах)
        /// </summary>
        public int PassedKilometerQuantity { get; set; }

        /// <summary>
        /// Год выпуска ТС
        /// </summary>
        public string OfftakeYear { get; set; }

        /// <summary>
        /// Теги GoodsGroupInformation
        /// </summary>
        public GtmTagType[] GtmTags { get; set; }

        /// <summary>
        /// Страна производства товара
        /// </summary>
        public string ProductionPlaceName { get; set; }

        /// <summary>
        /// Nullable, so "not set" stays distinct from 0. Most other numeric members here default to
        /// 0 when absent.
        /// </summary>
        public int? ObjectOrdinal { get; set; }

        /// <summary>
        /// Currency for the group's amounts. When null, no currency is attached to InvoiceCost in
        /// this type.
        /// </summary>
        public CurrencyType AmountCurrency { get; set; }

        /// <summary>
        /// Structured quantity alongside the string EngineVolumeQuanity. This type does not keep
        /// the two consistent.
        /// </summary>
        public QuantityType EngineVolume { get; set; }

        /// <summary>
        /// Structured quantity; PowerWeightQuanity and PowerUnitName hold a separate plain-number
        /// form.
        /// </summary>
        public QuantityType EngineMaxPower { get; set; }

        /// <summary>
        /// Carrying capacity as a quantity with its unit; null when not supplied.
        /// </summary>
        public QuantityType TransportCarryingCapacity { get; set; }

        /// <summary>
        /// Structured mileage alongside the integer PassedKilometerQuantity. Neither is derived
        /// from the other here.
        /// </summary>
        public QuantityType VehicleMileage { get; set; }
        
        /// <summary>
        /// Имя обекта DataObjects с инфомацией про спасательное устройство
        /// </summary>
        public string EmergencyDeviceId { get; set; }

        /// <summary>
        /// Group dimensions as numbers with a unit, next to the free-text Dimensions string.
        /// </summary>
        public DimensionDetailsType DimensionDetails { get; set; }

        /// <summary>
        /// Wood-specific details. It is null for goods that are not wood.
        /// </summary>
        public WoodDescriptionDetailsType WoodDescriptionDetails { get; set; }
    }
}
