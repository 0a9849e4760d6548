/*
 * Holds one party's identifier, name, address and contacts. Contacts is null until a caller
 * assigns it.
 */
namespace Stat.Contract
{
    public class DeclarantInfo
    {
        public string IIN { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public ContactsInfo Contacts { get; set; }
    }
}
