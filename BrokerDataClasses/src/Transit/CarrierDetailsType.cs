/*
 * Extends Declarant with a list of carrier representatives. ClearEmpty removes blank
 * representatives and then reports whether the carrier holds no data.
 */
using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Перевозчик (графа 50 ТД по решению 2) и его представители.
    /// </summary>
    public class CarrierDetailsType : Declarant
    {
        public CarrierDetailsType()
        {
        }

        public CarrierDetailsType(SaveObject owner)
        {
            MainObject = owner;
        }

        public BindingList<CarrierRepresentativeDetailsType> CarrierRepresentativeDetails { get; set; } = new BindingList<CarrierRepresentativeDetailsType>();

        /// <summary>
        /// Пустые представители удаляются; перевозчик пуст без наименования, БИН и представителей.
        /// </summary>
        public bool ClearEmpty()
        {
            // Walks backwards so RemoveAt does not shift rows not yet checked. With rows [filled,
            // empty, empty], indices 2 and then 1 are removed and index 0 stays.
            for (int i = CarrierRepresentativeDetails.Count - 1; i >= 0; i--)
            {
                if (CarrierRepresentativeDetails[i].IsEmpty())
                {
                    CarrierRepresentativeDetails.RemoveAt(i);
                }
            }
            // Computed after pruning, so a carrier whose only representatives were blank is
            // reported empty. A name or BIN made only of whitespace also counts as empty.
            return string.IsNullOrWhiteSpace(OrganizationName) && string.IsNullOrWhiteSpace(ITN.BIN) && IdentityCard.IsEmpty()
                && CarrierRepresentativeDetails.Count == 0;
        }
    }
}
