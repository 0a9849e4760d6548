namespace Cloud.Dto.v1
{
    /// <summary>
    /// Contact details; several phones or e-mails are kept in one string.
    /// </summary>
    public class ContactType
    {
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string Telex { get; set; }
        public string Email { get; set; }
    }
}
