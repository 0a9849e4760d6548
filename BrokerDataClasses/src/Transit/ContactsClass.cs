/*
 * Holds a participant's contact strings and copies them between instances through Assign; a source
 * of any other type is handed to the SaveObject base copy instead.
 */
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Контакты участника: телефоны, электронная почта, телекс, факс (списки - строкой).
    /// </summary>
    public class ContactsClass : SaveObject
    {
        public ContactsClass()
        {
        }

        public ContactsClass(SaveObject owner)
        {
            MainObject = owner;
        }

        public string ContactPhonesStr { get; set; }

        public string ContactEmailsStr { get; set; }

        /// <summary>Электронная почта бухгалтерии.</summary>
        public string Contact_buh_EmailsStr { get; set; }

        public string ContactTelex { get; set; }

        public string ContactFax { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        public override void Assign(object source)
        {
            // Only the seven strings are copied; MainObject is not set in this branch, so the copy
            // stays owned by its own document rather than the source's.
            if (source is ContactsClass contacts)
            {
                ContactPhonesStr = contacts.ContactPhonesStr;
                ContactEmailsStr = contacts.ContactEmailsStr;
                Contact_buh_EmailsStr = contacts.Contact_buh_EmailsStr;
                ContactTelex = contacts.ContactTelex;
                ContactFax = contacts.ContactFax;
                Phone = contacts.Phone;
                Email = contacts.Email;
            }
            else
            {
                // Sources of any other type, null included, are left to the base Assign.
                base.Assign(source);
            }
        }
    }
}
