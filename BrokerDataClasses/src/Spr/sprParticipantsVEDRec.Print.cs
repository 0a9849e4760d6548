/*
 * Packs the address contacts and the BuhAutoSend flag into one XML string, saved as the
 * ContactsXML column, and unpacks that string on load. BuhAutoSend carries no [NeedSave] mark, so
 * it persists only through this column.
 */
using System.Xml.Linq;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    public partial class sprParticipantsVEDRec
    {
        /// <summary>
        /// Отчёт бухгалтеру по ДТ участника уходит сам после присвоения номера (на Contact_buh_EmailsStr).
        /// Хранится в ContactsXML.
        /// </summary>
        public bool BuhAutoSend { get; set; }

        /// <summary>
        /// Столбец ContactsXML: контакты адреса (PhonesStr, EmailStr, EmailBuhStr, Fax, Telex) и
        /// BuhAutoSend, элементами корня Contacts.
        /// </summary>
        [NeedSave]
        public string ContactsXML
        {
            get
            {
                AddressContacts contacts = Address.Contacts;
                // Null contact values are written as empty strings, so all six child elements are
                // always present; disabled formatting keeps the stored value on one line.
                return new XElement("Contacts",
                    new XElement("PhonesStr", contacts.ContactPhonesStr ?? ""),
                    new XElement("EmailStr", contacts.ContactEmailsStr ?? ""),
                    new XElement("EmailBuhStr", contacts.Contact_buh_EmailsStr ?? ""),
                    new XElement("Fax", contacts.ContactFax ?? ""),
                    new XElement("Telex", contacts.ContactTelex ?? ""),
                    new XElement("BuhAutoSend", BuhAutoSend)).ToString(SaveOptions.DisableFormatting);
            }
            set
            {
                // A null, empty or blank column leaves the current contacts and flag as they are.
                if (string.IsNullOrWhiteSpace(value))
                    return;
                // Malformed XML throws here, before any contact field has been changed.
                XElement root = XElement.Parse(value);
                AddressContacts contacts = Address.Contacts;
                // A missing element casts to null, so XML without it clears that contact.
                contacts.ContactPhonesStr = (string)root.Element("PhonesStr");
                contacts.ContactEmailsStr = (string)root.Element("EmailStr");
                contacts.Contact_buh_EmailsStr = (string)root.Element("EmailBuhStr");
                contacts.ContactFax = (string)root.Element("Fax");
                contacts.ContactTelex = (string)root.Element("Telex");
                // A missing BuhAutoSend element reads as false; text that is not a valid boolean
                // throws.
                BuhAutoSend = (bool?)root.Element("BuhAutoSend") ?? false;
            }
        }
    }
}
