using System;
using System.Text.Json.Serialization;
namespace Cloud.Dto.v2
{
    /// <summary>
    /// One preceding document. DocumentDate defaults to DateTime.MinValue when absent. The keys
    /// "good_decscription" and "goods_Quantity" are spelled and cased as the service expects.
    /// </summary>
    public class GoodsPrecedingDocument
    {
        /// <summary>
        /// Таблица 40. Сведения о предыдущих документах
        /// </summary> 
        [JsonPropertyName("document_mode_code")]
        public string DocumentModeCode { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о предыдущих документах
        /// </summary> 
        [JsonPropertyName("document_name")]
        public string DocumentName { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о предыдущих документах
        /// </summary>
        [JsonPropertyName("document_number")]
        public string DocumentNumber { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о предыдущих документах
        /// </summary>
        [JsonPropertyName("document_date")]
        public DateTime DocumentDate { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о предыдущих документах
        /// </summary>
        [JsonPropertyName("document_customs_code")]
        public string DocumentCustomsCode { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о предыдущих документах
        /// </summary>
        [JsonPropertyName("customs_country_code")]
        public string CustomsCountryCode { get; set; }


        /// <summary>
        /// Таблица 40. Сведения о предыдущих документах
        /// </summary>
        [JsonPropertyName("document_goods_numeric")]
        public string DocumentGoodsNumeric { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о предыдущих документах
        /// </summary>
        [JsonPropertyName("tnved")]
        public string TNVED { get; set; }

        /// <summary>
        /// Таблица 40. Предшествующий документ. Наименование товара.
        /// </summary>
        [JsonPropertyName("good_decscription")]
        public string GoodDecscription { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о предыдущих документах
        /// </summary>
        [JsonPropertyName("customs_cost")]
        public decimal CustomsCost { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о предыдущих документах
        /// </summary>
        [JsonPropertyName("net_weight")]
        public decimal NetWeight { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о предыдущих документах
        /// </summary>
        [JsonPropertyName("net_weight_quantity")]
        public decimal NetWeightQuantity { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о предыдущих документах
        /// </summary>
        [JsonPropertyName("goods_Quantity")]
        public QuantityType GoodsQuantity { get; set; }

        /// <summary>
        /// Таблица 40. Сведения о предыдущих документах
        /// </summary>
        [JsonPropertyName("customs_cost_write_off")]
        public decimal CustomsCostWriteOff { get; set; }

        /// <summary>
        /// Открыта форма добавления предшествующего доументов
        /// </summary>
        [JsonPropertyName("calculate_enabled")]
        public bool CalculateEnabled { get; set; }

        /// <summary>
        /// Таблица доп. сведений №7. Графа 40. J89000060000000005
        /// </summary> 
        [JsonPropertyName("additional_identifier")]
        public string AdditionalIdentifier { get; set; }


        /// <summary>
        /// USD rate kept with the document. Absent JSON reads as 0.
        /// </summary>
        [JsonPropertyName("usd_rate")]
        public decimal USDRate { get; set; }
        /// <summary>
        /// EUR rate kept with the document. Absent JSON reads as 0.
        /// </summary>
        [JsonPropertyName("eur_rate")]
        public decimal EURRate { get; set; }

        /// <summary>
        /// Chosen VAT rate. It means something only when HasSelectedNdsRate is true, since 0 also
        /// stands for nothing selected.
        /// </summary>
        [JsonPropertyName("selected_nds_rate_value")]
        public decimal SelectedNdsRateValue { get; set; }

        /// <summary>
        /// Таблица 40. Указывает был ли выбран НДС на форме Предшествующий документ
        /// </summary> 
        [JsonPropertyName("has_selected_nds_rate")]
        public bool HasSelectedNdsRate { get; set; }
    }
}
