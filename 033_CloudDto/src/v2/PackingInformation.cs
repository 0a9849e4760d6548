using System.Text.Json.Serialization;
namespace Cloud.Dto.v2
{
    /// <summary>
    /// One packaging entry, used for packaging, pallets, consumer packs and cargo packs alike.
    /// Quantity is an int, so an absent key reads as 0 rather than null.
    /// </summary>
    public class PackingInformation
    {
        /// <summary>
        /// Нет таблицы. Поле вводится в справочнике Упаковки вручную. Присутствует во всех упаковках.
        /// </summary> 
        [JsonPropertyName("quantity")]
        public int Quantity { get; set; }

        /// <summary>
        /// Таблица Таблица Раздело 8. Упаковка. Пример Таблицы
        /// </summary> 
        [JsonPropertyName("code")]
        public string Code { get; set; }


        /// <summary>
        /// Таблица Таблица Раздело 8. Упаковка. Пример Таблицы
        /// </summary> 
        [JsonPropertyName("description")]
        public string Description { get; set; }
    }
}
