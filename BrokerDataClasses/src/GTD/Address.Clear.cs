/*
 * Resets every part of the address: text fields become null, the country is cleared through its
 * own Clear, and the contacts are assigned from a fresh AddressContacts.
 */
namespace BrokerDataClasses
{
    public partial class Address
    {
        /// <summary>
        /// Очищает адрес (и страну, и контакты).
        /// </summary>
        public void Clear()
        {
            PostalCode = null;
            Country.Clear();
            Region = null;
            RegionCode = null;
            City = null;
            StreetHouse = null;
            Contacts.Assign(new AddressContacts());
        }
    }
}
