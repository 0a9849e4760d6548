/*
 * Stores an identity document's kind, series, number, date, issuer and country. DateTime.MinValue
 * stands for "no date" in IsEmpty, Clear and Assign. Country is neither checked by IsEmpty nor
 * reset by Clear.
 */
using System;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Документ, удостоверяющий личность: вид (код и название), серия, номер, дата, кем выдан,
    /// страна.
    /// </summary>
    public partial class IdentityCard : SaveObject
    {
        public string IdentityCardType { get; set; }

        public string IdentityCardName { get; set; }

        public string IdentityCardSeries { get; set; }

        public string IdentityCardNumber { get; set; }

        public DateTime IdentityCardDate { get; set; }

        public string OrganizationName { get; set; }

        /// <summary>
        /// Assign overwrites only the Code and Name of this instance, so the same CodeInfo object
        /// stays.
        /// </summary>
        public CodeInfo Country { get; set; } = new CodeInfo();

        public bool IsEmpty()
        {
            // A card with only Country filled still counts as empty.
            return string.IsNullOrEmpty(IdentityCardType) && string.IsNullOrEmpty(IdentityCardName)
                && string.IsNullOrEmpty(IdentityCardSeries) && string.IsNullOrEmpty(IdentityCardNumber)
                && IdentityCardDate == DateTime.MinValue && string.IsNullOrEmpty(OrganizationName);
        }

        public void Clear()
        {
            IdentityCardType = null;
            IdentityCardName = null;
            IdentityCardSeries = null;
            IdentityCardNumber = null;
            IdentityCardDate = DateTime.MinValue;
            OrganizationName = null;
        }

        public void Assign(IdentityCard source)
        {
            // A null source clears the fields through Clear, which leaves Country as it is.
            if (source == null)
            {
                Clear();
                return;
            }
            IdentityCardType = source.IdentityCardType;
            IdentityCardName = source.IdentityCardName;
            IdentityCardSeries = source.IdentityCardSeries;
            IdentityCardNumber = source.IdentityCardNumber;
            IdentityCardDate = source.IdentityCardDate;
            OrganizationName = source.OrganizationName;
            // If the source has no Country, both Code and Name become null.
            Country.Code = source.Country?.Code;
            Country.Name = source.Country?.Name;
        }
    }
}
