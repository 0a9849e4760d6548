/*
 * Pairs one rate Guid with one country Guid through IRatesCountryIN; the row carries no other
 * data.
 */
using Cat.Desktop.SDK.Services;
using System;

namespace Cat.Desktop.SDK.Entities
{
    public class RatesCountryIN : IRatesCountryIN
    {
        public Guid RateID { get; set; }
        public Guid CountryID { get; set; }
    }
}
