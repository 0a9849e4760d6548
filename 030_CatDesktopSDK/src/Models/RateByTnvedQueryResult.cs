/*
 * Pairs one Tnved code and the rate found for it with a correlation id.
 */
using System;

using Cat.Desktop.SDK.Entities;

namespace Cat.Desktop.SDK.Models
{
    public class RateByTnvedQueryResult
    {
        public Guid CorrelationId { get; set; }
        public string TnvedCode { get; set; }
        public IRate Rate { get; set; }
    }
}
