using System.Text.Json.Serialization;
namespace Cloud.Dto.v2
{
    /// <summary>
    /// Processing conditions for one goods line. The waste and heel lists each have a parallel
    /// string value that is not computed from the array, and the caller must keep the pair
    /// consistent.
    /// </summary>
    public class GoodsCondition
    {
        /// <summary>
        /// Таблица 33 Графа 33 Подраздел "Товары"
        /// </summary> 
        [JsonPropertyName("rate_output_goods")]
        public string RateOutputGoods { get; set; }

        /// <summary>
        /// Таблица 33 Графа 33 Подраздел "Товары"
        /// </summary> 
        [JsonPropertyName("goods_identification_method")]
        public string GoodsIdentificationMethod { get; set; }

        /// <summary>
        /// Таблица 33 Графа 33 Подраздел "Товары". Указывать единственное значение из Справочника не более 26 символов
        /// </summary> 
        [JsonPropertyName("substitute")]
        public string Substitute { get; set; }

        /// <summary>
        /// Таблица 33 Графа 33 Подраздел "Сведения о продуктах переработки"
        /// </summary> 
        [JsonPropertyName("processing_product")]
        public GoodsConditionProduct ProcessingProduct { get; set; }

        /// <summary>
        /// Таблица 33 Графа 33 Подраздел "Сведения об отходах переработки"
        /// </summary> 
        [JsonPropertyName("waste_products")]
        public GoodsConditionProduct[] WasteProducts { get; set; }

        /// <summary>
        /// Таблица 33 Графа 33 Подраздел "Сведения об отходах переработки". 
        /// </summary> 
        [JsonPropertyName("waste_products_string_value")]
        public string WasteProductsStringValue { get; set; }

        /// <summary>
        /// Таблица 33 Графа 33 Подраздел "Сведения об остатках". 
        /// </summary> 
        [JsonPropertyName("heels")]
        public GoodsConditionProduct[] Heels { get; set; }

        /// <summary>
        /// Таблица 33 Графа 33 Подраздел "Сведения об остатках". 
        /// </summary> 
        [JsonPropertyName("heels_string_value")]
        public string HeelsStringValue { get; set; }

        /// <summary>
        /// Таблица 33 Графа 33 Подраздел "Особые условия". 
        /// </summary>
        [JsonPropertyName("processing_operation_method")]
        public string ProcessingOperationMethod { get; set; }

        /// <summary>
        /// Details of the processing subject. The field is nullable and stays null when the key is
        /// absent.
        /// </summary>
        [JsonPropertyName("processing_subject_details")]
        public SubjectOrganization ProcessingSubjectDetails { get; set; }

        /// <summary>
        /// Таблица 33 Графа 33 Подраздел "Особые условия". 
        /// </summary>
        [JsonPropertyName("processing_place_name")]
        public string ProcessingPlaceName { get; set; }

        /// <summary>
        /// Таблица 33 Графа 33 Подраздел "Особые условия". 
        /// </summary>
        [JsonPropertyName("processing_address")]
        public Address ProcessingAddress { get; set; }
    }
}
