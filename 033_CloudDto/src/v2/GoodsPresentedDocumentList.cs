/*
 * Table 40 presented-document rows, serialized as a GoodsPresentedDocument array under the "items"
 * key.
 */
using System.Text.Json.Serialization;
namespace Cloud.Dto.v2
{
    public class GoodsPresentedDocumentList
    {
        /// <summary>
        /// Таблица 40. 
        /// </summary> 
        [JsonPropertyName("items")]
        public GoodsPresentedDocument[] Items { get; set; }
    }
}
