using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Адрес по частям (новая модель): к адресу добавлены район, населённый пункт, улица, дом и
    /// помещение.
    /// </summary>
    public class AddressExtended : Address
    {
        public AddressExtended()
        {
        }

        public AddressExtended(SaveObject mainObject) : base(mainObject)
        {
        }

        public string District { get; set; }

        public string Settlement { get; set; }

        public string Street { get; set; }

        public string BuildingNumber { get; set; }

        public string RoomNumber { get; set; }
    }
}
