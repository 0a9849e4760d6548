/*
 * Document type code and name, series and number, a date, an organisation name and a country code.
 */
using System;

namespace Cloud.Dto.v1
{
    /// <summary>
    /// Identity document of a person.
    /// </summary>
    public class IdentityCardType
    {
        public string IdentityCardCode { get; set; }
        public string IdentityCardName { get; set; }
        public string IdentityCardSeries { get; set; }
        public string IdentityCardNumber { get; set; }
        /// <summary>
        /// Non-nullable, so it reads DateTime.MinValue when not set.
        /// </summary>
        public DateTime IdentityCardDate { get; set; }
        public string OrganizationName { get; set; }
        public string CountryCode { get; set; }
    }
}
