using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    /// <summary>
    /// Contact details; several phones or e-mails are kept in one string.
    /// </summary>
    public class Contact
    {
        [JsonPropertyName("phone")]
        public string Phone { get; set; }

        [JsonPropertyName("fax")]
        public string Fax { get; set; }

        [JsonPropertyName("telex")]
        public string Telex { get; set; }

        [JsonPropertyName("email")]
        public string Email { get; set; }
    }
}
