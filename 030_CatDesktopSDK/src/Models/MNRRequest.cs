/*
 * Carries the parameters of one request: a list of Tnved codes plus date, country, regime and
 * direction, and the document and session ids it belongs to.
 */
using System;
using System.Collections.Generic;

namespace Cat.Desktop.SDK.Models
{
    public class MNRRequest
    {
        public List<string> TnvedCodes { get; set; }
        public DateTime Date { get; set; }
        public Guid CountryId { get; set; }
        public string Regime { get; set; }
        public byte Direction { get; set; }
        public Guid DocumentId { get; set; }
        public Guid SessionId { get; set; }
    }
}
