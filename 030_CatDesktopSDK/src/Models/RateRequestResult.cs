/*
 * Couples a rate request key with the rates found for it; Rates starts as an empty list rather
 * than null.
 */
using System.Collections.Generic;

using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Entities;

namespace Cat.Desktop.SDK.Models
{
    public class RateRequestResult
    {
        public RateRequestKeyDto Key { get; set; }
        public List<Rate> Rates { get; set; } = new List<Rate>();
    }
}
