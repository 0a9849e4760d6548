using System;
using System.Text.Json.Serialization;
namespace Cloud.Dto.v2
{
    /// <summary>
    /// Marking data for one goods line. CIMQuantity and CIMRange are two alternative ways to
    /// express the marking, labelled by code 1 and code 2 in the field comments.
    /// </summary>
    public class GoodsCIM
    {

        /// <summary>
        /// Marking flag, carried as a string and not as a bool.
        /// </summary>
        [JsonPropertyName("cim_marking_flag")]
        public string CIMMarkingFlag { get; set; }

        /// <summary>
        /// Marking indicator. Absent JSON reads as false.
        /// </summary>
        [JsonPropertyName("cim_indicator")]
        public bool CIMIndicator { get; set; }

        /// <summary>
        /// Признак преставления кода маркировки Очередной записи ЦИМ. Справочник название VEGetMarkingCodeIndicator
        /// </summary>
        [JsonPropertyName("marking_code_type_indicator")]
        public bool MarkingCodeTypeIndicator { get; set; }

        /// <summary>
        /// Признак необходимости установки нового старого значения исходного кода маркировки Очердной записи ЦИМ. Справочник название VEBooleanIndicator
        /// </summary>
        [JsonPropertyName("need_auto_set_old_marking_code")]
        public bool NeedAutoSetOldMarkingCode { get; set; }

        /// <summary>
        /// Таблица 34. Графа 34. Количественная характерист и маркировкак, Code = 1.
        /// </summary> 
        [JsonPropertyName("cim_quantity")]
        public int CIMQuantity { get; set; }

        /// <summary>
        /// Таблица 34. Графа 34. Количественная характерист и маркировкак, Code = 2.
        /// </summary> 
        [JsonPropertyName("cim_range")]
        public GoodsCIMRange[] CIMRange { get; set; }

        /// <summary>
        /// Таблица 34. Графа 34.
        /// </summary>
        [JsonPropertyName("information_kind_code")]
        public string InformationKindCode { get; set; }

        /// <summary>
        /// Table 43. "маркированные средства," Using
        /// </summary> 
        [JsonPropertyName("cim_marking_code")]
        public string CIMMarkingCode { get; set; }

        /// <summary>
        /// Таблица 43. "маркированные средства," Using
        /// </summary> 
        [JsonPropertyName("not_export")]
        public string NotExport { get; set; }
    }

    /// <summary>
    /// One range of marking identifiers. First and last are strings, so nothing orders or compares
    /// them here.
    /// </summary>
    public class GoodsCIMRange
    {
        /// <summary>
        /// Таблица 34.  First Range. Первый ИД СИМ
        /// </summary> 
        [JsonPropertyName("first_cim_id")]
        public string FirstCIMID { get; set; }

        /// <summary>
        /// Таблица 34. Last Range. Последний ИД СИМ
        /// </summary> 
        [JsonPropertyName("last_cim_id")]
        public string LastCIMID { get; set; }

        /// <summary>
        /// Таблица 34. Code = 3. Код вида идентиф средств
        /// </summary> 
        [JsonPropertyName("identification_means_kind_code")]
        public string IdentificationMeansKindCode { get; set; }
    }
}
