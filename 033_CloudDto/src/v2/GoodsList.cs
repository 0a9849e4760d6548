/*
 * Holds a goods list header as JSON: sheet and goods counts, specification numbers, a list flag, a
 * key counter and two arrays of integer goods keys.
 */
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    /// <summary>
    /// GoodsKeyCounter and the lengths of GoodsKeys and ChildGoodsKeys are set independently, and
    /// this class does not keep them in step.
    /// </summary>
    public class GoodsList
    {
        // Кол-во листов
        [JsonPropertyName("total_sheet_number")]
        public int TotalSheetNumber { get; set; }

        // В уже выгрузил может быть вида '<Номер CD>/<Количество дополнительных листов>', пример: '100/12'
        // TGOODS_LIST_HEADER.GOODS_SPEC_NUM
        [JsonPropertyName("specification_number")]
        public string SpecificationNumber { get; set; }

        // TGOODS_LIST_HEADER.GOODS_LIST_NUM
        [JsonPropertyName("specification_list_number")]
        public string SpecificationListNumber { get; set; }

        // TGOODS_LIST_HEADER.EXPORT_CLAIM_QUANT
        [JsonPropertyName("total_goods_number")]
        public int TotalGoodsNumber { get; set; }

        // TGOODS_LIST_HEADER.TABLE_LIST_GOODS
        [JsonPropertyName("is_list_goods")]
        public bool IsListGoods { get; set; }

        // Счетчик ключей в разделе
        [JsonPropertyName("goods_key_counter")]
        public int GoodsKeyCounter { get; set; }

        // TGOODS_LIST.ID_GOODS
        [JsonPropertyName("goods_keys")]
        public int[] GoodsKeys { get; set; }

        /// <summary>
        /// Null when child_goods_keys is absent, which is different from an empty array sent as [].
        /// </summary>
        [JsonPropertyName("child_goods_keys")]
        public int[] ChildGoodsKeys { get ; set; }
    }
}
