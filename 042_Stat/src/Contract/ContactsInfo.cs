/*
 * Plain data holder for contact details, with emails, phones, fax and telex all kept as strings.
 */
namespace Stat.Contract
{
    public class ContactsInfo
    {
        public string ContactEmailsStr { get; set; }
        public string ContactPhonesStr { get; set; }
        public string ContactFax { get; set; }
        public string ContactTelex { get; set; }
    }
}
