namespace BrokerDataClasses
{
    public partial class AddressContacts
    {
        /// <summary>
        /// Контакты адреса участника как контакты (ContactsClass) — копия тех же строк для чтения.
        /// </summary>
        public static implicit operator ContactsClass(AddressContacts contacts)
        {
            if (contacts == null)
                return null;
            return new ContactsClass
            {
                ContactPhonesStr = contacts.ContactPhonesStr,
                ContactEmailsStr = contacts.ContactEmailsStr,
                Contact_buh_EmailsStr = contacts.Contact_buh_EmailsStr,
                ContactFax = contacts.ContactFax,
                ContactTelex = contacts.ContactTelex
            };
        }
    }
}
