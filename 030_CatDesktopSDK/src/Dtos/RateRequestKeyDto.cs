using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Key of a rate request; Hash is set by RateRequestKeyHashCalculator.
    /// </summary>
    public class RateRequestKeyDto
    {
        public Guid RateId { get; set; }
        public DateTime Date { get; set; }
        public string Tnved { get; set; }
        public Guid CountryId { get; set; }
        public string Hash { get; set; }
    }
}
