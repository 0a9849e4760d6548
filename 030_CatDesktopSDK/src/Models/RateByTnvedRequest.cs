/*
 * Describes one rate lookup: Keys pairs each rate id with a Tnved code, and the date, query type,
 * country, document and session ids apply to every key.
 */
using System;
using System.Collections.Generic;

using Cat.Desktop.SDK.Enums;

namespace Cat.Desktop.SDK.Models
{
    public class RateByTnvedRequest
    {
        public List<(Guid rateId, string tnved)> Keys { get; set; }
        public DateTime Date { get; set; }
        public RateByTnvedQueryType QueryType { get; set; }
        public Guid DocumentID { get; set; }
        public Guid SessionID { get; set; }
        public Guid CountryId { get; set; }
    }
}
