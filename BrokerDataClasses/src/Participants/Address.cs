using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Адрес участника: индекс, страна (код и название), область (и её код), населённый пункт,
    /// улица и дом, и контакты. MainObject - владелец (участник или документ).
    /// </summary>
    public class Address : SaveObject
    {
        public Address()
        {
        }

        public Address(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string PostalCode { get; set; }

        public CodeInfo Country { get; set; } = new CodeInfo();

        public string Region { get; set; }

        public string RegionCode { get; set; }

        public string City { get; set; }

        public string StreetHouse { get; set; }

        public AddressContacts Contacts { get; set; } = new AddressContacts();
    }
}
