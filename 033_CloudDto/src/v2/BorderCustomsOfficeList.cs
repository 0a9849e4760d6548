/*
 * Holds a JSON list of border customs offices for System.Text.Json; each entry carries an office
 * code, the office name and the country code of its customs service.
 */
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    public class BorderCustomsOfficeList
    {
        [JsonPropertyName("items")]
        public BorderCustomsOffice[] Items { get; set; }
    }

    public class BorderCustomsOffice
    {
        // TTS038.CODE_OFFICE
        [JsonPropertyName("code")]
        public string Code { get; set; }

        // TTS038.NAME_OFFICE
        [JsonPropertyName("office_name")]
        public string OfficeName { get; set; }
        
        // TTC085.CUSTOMS_COUNTRY_CODE
        [JsonPropertyName("customs_country_code")]
        public string CustomsCountryCode { get; set; }
    }
}
