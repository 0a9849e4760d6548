using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Адрес участника: индекс, страна (код и название), область (и её код), населённый пункт,
    /// улица и дом, и контакты. MainObject - владелец (участник или документ).
    /// </summary>
    public partial class Address : SaveObject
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
    
        /// <summary>
        /// Копирует адрес (код и название страны - в свой объект страны, контакты - в свои);
        /// запись КАТО, выбранная по ссылке «Область», даёт область и её код.
        /// </summary>
        public override void Assign(object source)
        {
            Address address = source as Address;
            if (source is Spr.sprKatoRec kato)
            {
                Region = kato.Name;
                RegionCode = kato.Code;
                DoPropertyChanged(nameof(Region));
                return;
            }
            if (address == null)
            {
                base.Assign(source);
                return;
            }
            PostalCode = address.PostalCode;
            Country.Code = address.Country?.Code;
            Country.Name = address.Country?.Name;
            Region = address.Region;
            RegionCode = address.RegionCode;
            City = address.City;
            StreetHouse = address.StreetHouse;
            Contacts.Assign(address.Contacts);
        }
}
}
