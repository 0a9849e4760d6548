/*
 * Table 40 preceding-document rows, serialized as a GoodsPrecedingDocument array under the "items"
 * key.
 */
using System.Text.Json.Serialization;
namespace Cloud.Dto.v2
{
    public class GoodsPrecedingDocumentList
    {
        /// <summary>
        /// Таблица 40. 
        /// </summary>
        [JsonPropertyName("items")]
        public GoodsPrecedingDocument[] Items { get; set; }
    }
}
