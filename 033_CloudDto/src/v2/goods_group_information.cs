/*
 * Интеграционный сервис таможни - Сервис сведений ГТД
 */

using System;

using System.Text.Json.Serialization;
namespace Cloud.Dto.v2
{
    /// <summary>
    /// СВЕДЕНИЯ ПО ГРУППЕ ТОВАРОВ
    /// </summary>
    public class GoodsGroupInformationList 
    {
        /// <summary>
        /// Goods group entries. The array is null when "items" is missing from the JSON, and may
        /// also be empty.
        /// </summary>
        [JsonPropertyName("items")]
        public GoodsGroupInformation[] Items { get; set; }
    }

    /// <summary>
    /// One goods group inside a declaration item. It carries general descriptive fields,
    /// vehicle-specific fields (VIN, engine, chassis, mileage) and timber and dimension fields;
    /// which of these are filled depends on the kind of goods.
    /// </summary>
    public class GoodsGroupInformation
    {
        /// <summary>
        /// Описание товара
        /// </summary>
        [JsonPropertyName("goods_description")]
        public string GoodsDescription { get; set; }

        /// <summary>
        /// Код реализации решения коллегии
        /// </summary>
        [JsonPropertyName("rk_tnved")]
        public string RKTNVED { get; set; }

        /// <summary>
        /// Изготовитель
        /// </summary>
        [JsonPropertyName("manufacturer")]
        public string Manufacturer { get; set; }

        /// <summary>
        /// Дата выпуска
        /// </summary>
        [JsonPropertyName("date_issue")]
        public DateTime DateIssue { get; set; }

        /// <summary>
        /// Торговая марка
        /// </summary>
        [JsonPropertyName("trade_mark")]
        public string TradeMark { get; set; }

        /// <summary>
        /// Марка
        /// </summary>
        [JsonPropertyName("goods_mark")]
        public string GoodsMark { get; set; }

        /// <summary>
        /// Модель
        /// </summary>
        [JsonPropertyName("goods_model")]
        public string GoodsModel { get; set; }

        /// <summary>
        /// Артикул
        /// </summary>
        [JsonPropertyName("goods_marking")]
        public string GoodsMarking { get; set; }

        /// <summary>
        /// Серийный номер
        /// </summary>
        [JsonPropertyName("serial_number")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// ГОСТ
        /// </summary>
        [JsonPropertyName("goods_standard")]
        public string GoodsStandard { get; set; }

        /// <summary>
        /// Сорт
        /// </summary>
        [JsonPropertyName("goods_sort")]
        public string GoodsSort { get; set; }

        /// <summary>
        /// Сортимент
        /// </summary>
        [JsonPropertyName("wood_sortiment")]
        public string WoodSortiment { get; set; }

        /// <summary>
        /// Порода, разновидность
        /// </summary>
        [JsonPropertyName("wood_kind")]
        public string WoodKind { get; set; }

        /// <summary>
        /// Габариты, размеры
        /// </summary>
        [JsonPropertyName("dimensions")]
        public string Dimensions { get; set; }

        /// <summary>
        /// Учетный количественный показатель группы
        /// </summary>
        [JsonPropertyName("goods_group_quantity")]
        public QuantityType GoodsGroupQuantity { get; set; }

        /// <summary>
        /// Фактурная стоимость
        /// </summary>
        [JsonPropertyName("invoice_cost")]
        public decimal InvoiceCost { get; set; }

        /// <summary>
        /// Показатель мощности
        /// </summary>
        [JsonPropertyName("power_indicator")]
        public bool PowerIndicator { get; set; }

        /// <summary>
        /// Показатель марки
        /// </summary>
        [JsonPropertyName("mark_indicator")]
        public bool MarkIndicator { get; set; }

        /// <summary>
        /// Показатель модели
        /// </summary>
        [JsonPropertyName("model_indicator")]
        public bool ModelIndicator { get; set; }

        /// <summary>
        /// Код марки
        /// </summary>
        [JsonPropertyName("mark_code")]
        public string MarkCode { get; set; }

        /// <summary>
        /// Объем двигателя (1888 cm3, 142 ph)
        /// </summary>
        [JsonPropertyName("engine_volume_quanity")]
        public string EngineVolumeQuanity { get; set; }

        /// <summary>
        /// Идентификационный номер (VIN)
        /// </summary>
        [JsonPropertyName("vin_id")]
        public string VINID { get; set; }

        /// <summary>
        /// Номер кузова (кабины, прицепа)
        /// </summary>
        [JsonPropertyName("body_id")]
        public string BodyID { get; set; }

        /// <summary>
        /// Номер двигателя
        /// </summary>
        [JsonPropertyName("engine_id")]
        public string EngineID { get; set; }

        /// <summary>
        /// Номер шасси (рамы)
        /// </summary>
        [JsonPropertyName("chassis_id")]
        public string ChassisID { get; set; }

        /// <summary>
        /// Номер каркаса
        /// </summary>
        [JsonPropertyName("cab_id")]
        public string CabID { get; set; }

        /// <summary>
        /// Декларация соответствия, паспорт (квалификационный сертификат)
        /// </summary>
        [JsonPropertyName("identity_card_number")]
        public string IdentityCardNumber { get; set; }

        /// <summary>
        /// Стоимость
        /// </summary>
        [JsonPropertyName("car_cost")]
        public decimal CarCost { get; set; }

        /// <summary>
        /// Количество единиц мощности
        /// </summary>
        [JsonPropertyName("power_weight_quanity")]
        public decimal PowerWeightQuanity { get; set; }

        /// <summary>
        /// Единица мощности
        /// </summary>
        [JsonPropertyName("power_unit_name")]
        public string PowerUnitName { get; set; }

        /// <summary>
        /// Пробег
        /// </summary>
        [JsonPropertyName("passed_kilometer_quantity")]
        public int PassedKilometerQuantity { get; set; }

        /// <summary>
        /// Год выпуска
        /// </summary>
        [JsonPropertyName("offtake_year")]
        public string OfftakeYear { get; set; }

        /// <summary>
        /// GTMTag
        /// </summary>
        [JsonPropertyName("gtm_tags")]
        public GtmTag[] GtmTags { get; set; }

        /// <summary>
        /// Наименование государства, региона производства
        /// </summary>
        [JsonPropertyName("production_place_name")]
        public string ProductionPlaceName { get; set; }

        /// <summary>
        /// Nullable, so an absent ordinal stays null instead of turning into 0. The JSON name is
        /// spelled "object_ordianl" and must stay that way to match the contract.
        /// </summary>
        [JsonPropertyName("object_ordianl")]
        public int? ObjectOrdinal { get; set; }

        /// <summary>
        /// Валюта
        /// </summary>
        [JsonPropertyName("amount_currency")]
        public Currency AmountCurrency { get; set; }

        /// <summary>
        /// Рабочий объем двигателя
        /// </summary>
        [JsonPropertyName("engine_volume")]
        public QuantityType EngineVolume { get; set; }

        /// <summary>
        /// Мощность двигателя
        /// </summary>
        [JsonPropertyName("engine_max_power")]
        public QuantityType EngineMaxPower { get; set; }

        /// <summary>
        /// Грузоподъемность
        /// </summary>
        [JsonPropertyName("transport_carrying_capacity")]
        public QuantityType TransportCarryingCapacity { get; set; }

        /// <summary>
        /// Пробег колесной техники (тыс. км)
        /// </summary>
        [JsonPropertyName("vehicle_mileage")]
        public QuantityType VehicleMileage { get; set; }

        /// <summary>
        /// Идентификатор устройства вызова экстренных оперативных служб
        /// </summary>
        [JsonPropertyName("emergency_device_id")]
        public string EmergencyDeviceId { get; set; }

        /// <summary>
        /// Показатели габаритов
        /// </summary>
        [JsonPropertyName("dimension_details")]
        public DimensionDetails DimensionDetails { get; set; }

        /// <summary>
        /// Показатели по сортиментам
        /// </summary>
        [JsonPropertyName("wood_description_details")]
        public WoodDescriptionDetails WoodDescriptionDetails { get; set; }

    }




    /// <summary>
    /// Показатели габаритов
    /// </summary>
    public class DimensionDetails
    {
        /// <summary>
        /// Length, in the unit given by Unit, like Width and Height.
        /// </summary>
        [JsonPropertyName("length")]
        public decimal Length { get; set; }

        /// <summary>
        /// Width, in the same unit as Length.
        /// </summary>
        [JsonPropertyName("width")]
        public decimal Width { get; set; }

        /// <summary>
        /// Height, in the same unit as Length.
        /// </summary>
        [JsonPropertyName("height")]
        public decimal Height { get; set; }

        /// <summary>
        /// One unit shared by all three dimensions, so they must be given in the same measure.
        /// </summary>
        [JsonPropertyName("unit")]
        public Unit Unit { get; set; }
    }

    /// <summary>
    /// Диапазон диаметров
    /// </summary>
    public class DiameterRangeDetails
    {
    

        /// <summary>
        /// Lower bound of the diameter range. Nothing here checks that it does not exceed
        /// MaxRangeMeasure.
        /// </summary>
        [JsonPropertyName("min_range_measure")]
        public decimal MinRangeMeasure { get; set; }

        /// <summary>
        /// Upper bound of the diameter range, in the same unit as MinRangeMeasure.
        /// </summary>
        [JsonPropertyName("max_range_measure")]
        public decimal MaxRangeMeasure { get; set; }

        /// <summary>
        /// Unit shared by both bounds of the range.
        /// </summary>
        [JsonPropertyName("unit")]
        public Unit Unit { get; set; }
    }
}
