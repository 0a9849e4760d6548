using System.Text.Json.Serialization;
namespace Cloud.Dto.v2
{
    /// <summary>
    /// Customs procedure codes for one goods line. All values are kept as strings, so leading zeros
    /// survive.
    /// </summary>
    public class GoodsProcedure
    {
        /// <summary>
        /// Таблица 37. Сведения о Таможенной процедуре.
        /// </summary>
        [JsonPropertyName("main_customs_mode_code")]
        public string MainCustomsModeCode { get; set; }

        /// <summary>
        /// Таблица 37. Сведения о Таможенной процедуре.
        /// </summary>
        [JsonPropertyName("preceding_customs_mode_code")]
        public string PrecedingCustomsModeCode { get; set; }

        /// <summary>
        /// Таблица 37. Сведения о Таможенной процедуре.
        /// </summary> 
        [JsonPropertyName("goods_transfer_feature")]
        public string GoodsTransferFeature { get; set; }
    }
}
