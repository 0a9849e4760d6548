/*
 * Holds one resolution record behind IGovermentResolutions: a Guid key, number, name and optional
 * date, optional Guid links CountryID, GR_ID and InsteadOfID, an optional int RateID, and seven
 * separate boolean flags Rate1 to Rate7, none of them tied to the others.
 */
using Cat.Desktop.SDK.Services;
using System;

namespace Cat.Desktop.SDK.Entities
{
    public class GovermentResolutions : IGovermentResolutions
    {
        public Guid ID { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public DateTime? Date { get; set; }
        public Guid? CountryID { get; set; }
        public Guid? GR_ID { get; set; }
        public int? RateID { get; set; }
        public bool Rate1 { get; set; }
        public bool Rate2 { get; set; }
        public bool Rate3 { get; set; }
        public bool Rate4 { get; set; }
        public bool Rate5 { get; set; }
        public bool Rate6 { get; set; }
        public bool Rate7 { get; set; }
        public Guid? InsteadOfID { get; set; }
    }
}
