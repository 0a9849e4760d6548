using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    /// <summary>
    /// Packaging for one goods line. Each PackingInformation array has a matching Display string.
    /// The code keeps no link between the two, so whoever changes an array must rebuild its display
    /// string, or the text shown goes stale.
    /// </summary>
    public class GoodsPackaging
    {
        /// <summary>
        /// Таблица 31 Графа 31 Подраздел "Грузовые места и иная упаковка"
        /// </summary> 
        [JsonPropertyName("pakage_type_code")]
        public string PakageTypeCode { get; set; }

        /// <summary>
        /// Таблица 31 Графа 31
        /// Grid not Editable (Выводится строковое отображение всех записей таблицы)
        /// </summary> 
        [JsonPropertyName("pakage_quantity")]
        public int PakageQuantity { get; set; }
        /// <summary>
        /// Таблица 31 Графа 31
        /// Grid not Editable (Выводится строковое отображение всех записей таблицы)
        /// </summary> 
        [JsonPropertyName("pakage_part_quantity")]
        public int PakagePartQuantity { get; set; }

        /// <summary>
        /// Таблица 31 Графа 31
        /// Grid not Editable (Выводится строковое отображение всех записей таблицы)
        /// </summary> 
        [JsonPropertyName("rb_cargo_kind")]
        public string RBCargoKind { get; set; }
        /// <summary>
        /// Таблица 31 Графа 31 Подраздел "Грузовые места и иная упаковка"
        /// </summary> 
        [JsonPropertyName("package_code")]
        public string PackageCode { get; set; }

        /// <summary>
        /// Таблица Таблица Раздело 8. Упаковка и Графа "Упаковка" и Упаковки нет.
        /// </summary> 
        [JsonPropertyName("packing_information")]
        public PackingInformation[] PackingInformation { get; set; }

        /// <summary>
        /// Таблица Таблица Раздело 8. Упаковка и Графа "Упаковка"
        /// </summary> 
        [JsonPropertyName("display_packing_information")]
        public string DisplayPackingInformation { get; set; }

        /// <summary>
        /// Таблица Графа "Поддон", Таблица Раздело 8. Упаковка и Поддонов нет.
        /// </summary> 
        [JsonPropertyName("pallete_information")]
        public PackingInformation[] PalleteInformation { get; set; }

        /// <summary>
        /// Таблица Графа "Поддон"
        /// </summary> 
        [JsonPropertyName("display_pallete_information")]
        public string DisplayPalleteInformation { get; set; }

        /// <summary>
        /// Таблица Графа "Потребительская упаковка", Таблица Раздело 8. Упаковка и Потребительской упаковки нет.
        /// </summary> 
        [JsonPropertyName("unit_pack_info")]
        public PackingInformation[] UnitPackInfo { get; set; }

        /// <summary>
        /// Таблица Графа "Потребительская упаковка"
        /// </summary> 
        [JsonPropertyName("display_unit_pack_info")]
        public string DisplayUnitPackInfo { get; set; }

        /// <summary>
        /// Таблица Графа "Перевозочная (транспортная) упаковка" и Таблица Раздело 8. Упаковка и Перевоз. упаковки нет.
        /// </summary> 
        [JsonPropertyName("cargo_info")]
        public PackingInformation[] CargoInfo { get; set; }

        /// <summary>
        /// Таблица Графа "Перевозочная (транспортная) упаковка"
        /// </summary> 
        [JsonPropertyName("display_cargo_info")]
        public string DisplayCargoInfo { get; set; }
    }
}
