using System.Text.Json.Serialization;
namespace Cloud.Dto.v2
{
    /// <summary>
    /// Containers for one goods line. ContainerQuantity is stored on its own and is not derived
    /// from ContainerNumbers, so the two can disagree unless the caller keeps them in step.
    /// </summary>
    public class GoodsContainer
    {
        /// <summary>
        /// Таблица. 31 График 31 Контейнеры
        /// </summary> 
        [JsonPropertyName("container_quantity")]
        public int ContainerQuantity { get; set; }

        /// <summary>
        /// Таблица 31 Графа 31 Контейнеры Подраздел "Вид грузовых отправительств"
        /// </summary> 
        [JsonPropertyName("container_kind")]
        public string ContainerKind { get; set; }

        /// <summary>
        /// Таблица 31 Графа 31 Контейнеры Подраздел "Нумеровка Контейнера"
        /// </summary> 
        [JsonPropertyName("container_numbers")]
        public GoodsContainerNumber[] ContainerNumbers { get; set; }
    }

        /// <summary>
        /// One container entry. The JSON keys are fixed by the service as spelled, including
        /// "container_identificaror" and the double underscore in
        /// "container__height_width_type_code". Renaming the C# properties is harmless, but the
        /// attribute strings must stay as they are or the values stop binding.
        /// </summary>
        public class GoodsContainerNumber
        {
        /// <summary>
        /// Таблица 31 Графа 31 Контейнеры Подраздел "Нумеровка Контейнера"
        /// First() Допускается НЕ более одного включения кода типа Контейнер. 
        /// Notes: Делимый строковый разделитель, в котором содержатся идентификации контейнеров
        /// </summary>
        [JsonPropertyName("container_identificaror")]
        public string ContainerIdentificaror { get; set; }

        /// <summary>
        /// Таблица 31 Графа 31 Контейнеры Подраздел "Нумеровка Контейнера"
        /// </summary> 
        [JsonPropertyName("container_type_code")]
        public string ContainerTypeCode { get; set; }

        /// <summary>
        /// Таблица 31 Графа 31 Контейнеры Подраздел "Нумеровка Контейнера"
        /// </summary> 
        [JsonPropertyName("container_length_type_code")]
        public string ContainerLengthTypeCode { get; set; }
        /// <summary>
        /// Таблица 31 Графа 31 Контейнеры Подраздел "Нумеровка Контейнера"
        /// </summary>
        [JsonPropertyName("container__height_width_type_code")]
        public string ContainerHeightWidthTypeCode { get; set; }

        /// <summary>
        /// Таблица 31 Графа 31 Контейнеры Подраздел "Нумеровка Контейнера"
        /// </summary>
        [JsonPropertyName("full_indicator")]
        public bool FullIndicator { get; set; }
    }
}
