/*
 * Adds finer address parts to Address; Assign runs the base address copy first and then copies the
 * extra parts only when the source is also an AddressExtended.
 */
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

        /// <summary>
        /// Passes the owner to Address, which stores it in MainObject.
        /// </summary>
        public AddressExtended(SaveObject mainObject) : base(mainObject)
        {
        }

        public string District { get; set; }

        public string Settlement { get; set; }

        public string Street { get; set; }

        public string BuildingNumber { get; set; }

        public string RoomNumber { get; set; }
    
        public override void Assign(object source)
        {
            base.Assign(source);
            // For a plain Address or a KATO record, District, Settlement, Street, BuildingNumber
            // and RoomNumber keep their old values rather than being cleared.
            AddressExtended address = source as AddressExtended;
            if (address != null)
            {
                District = address.District;
                Settlement = address.Settlement;
                Street = address.Street;
                BuildingNumber = address.BuildingNumber;
                RoomNumber = address.RoomNumber;
            }
        }
}
}
