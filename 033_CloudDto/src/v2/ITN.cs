/*
 * JSON form of v1 ITNType with snake_case keys. No converter is set on CountryProgram, so unless
 * the enum type or the options add one, System.Text.Json reads and writes it as a number.
 */
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    /// <summary>
    /// Taxpayer identification of a subject; CountryProgram tells whose numbering applies.
    /// </summary>
    public class ITN
    {
        [JsonPropertyName("country_program")]
        public CountryProgram CountryProgram { get; set; }

        [JsonPropertyName("bin")]
        public string BIN { get; set; }

        [JsonPropertyName("rnn")]
        public string RNN { get; set; }

        [JsonPropertyName("ru_iin")]
        public string RuIIN { get; set; }

        [JsonPropertyName("kpp")]
        public string KPP { get; set; }

        [JsonPropertyName("kato")]
        public string Kato { get; set; }
    }
}
