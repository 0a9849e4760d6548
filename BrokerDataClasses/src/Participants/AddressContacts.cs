/*
 * Holds a participant's contact strings and copies them field by field from another
 * AddressContacts; any other source goes to the base SaveObject copy.
 */
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Контакты участника: телефоны, адреса e-mail (общие и бухгалтерии), факс, телекс.
    /// </summary>
    public partial class AddressContacts : SaveObject
    {
        public string ContactPhonesStr { get; set; }

        public string ContactEmailsStr { get; set; }

        public string Contact_buh_EmailsStr { get; set; }

        public string ContactFax { get; set; }

        public string ContactTelex { get; set; }
    
        public override void Assign(object source)
        {
            AddressContacts contacts = source as AddressContacts;
            // A null or differently typed source is handed to the base Assign instead of the field
            // copy below.
            if (contacts == null)
            {
                base.Assign(source);
                return;
            }
            // Plain string assignments, so both objects end up sharing the same strings;
            // Address.Assign copies contacts into its own object this way.
            ContactPhonesStr = contacts.ContactPhonesStr;
            ContactEmailsStr = contacts.ContactEmailsStr;
            Contact_buh_EmailsStr = contacts.Contact_buh_EmailsStr;
            ContactFax = contacts.ContactFax;
            ContactTelex = contacts.ContactTelex;
        }
}
}
