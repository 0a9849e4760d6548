using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// TaxAdvalor, TaxSpecific and TaxCurrencyId are filled from CData by Decrypt.
    /// </summary>
    public class RateSborDto
    {
        public string Description { get; set; }
        public string Comment { get; set; }
        public decimal TaxAdvalor { get; set; }
        public decimal TaxSpecific { get; set; }
        public Guid? TaxCurrencyId { get; set; }
        public string CurLat { get; set; }
        public string ShotName { get; set; }
        public string CData { get; set; }
    }
}
