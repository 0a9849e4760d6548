using System;
using Cat.Desktop.SDK.Services;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Settable implementation of IMNRDocsTnvedCode, which exposes the same members read-only.
    /// </summary>
    public class MNRDocsTnvedCode : IMNRDocsTnvedCode
    {
        public Guid SplitCodesID { get; set; }
        public Guid DocId { get; set; }
        public string GroupCode { get; set; }
        public bool IsException { get; set; }
        public string Comment { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool? Regime { get; set; }
        public string Regimes { get; set; }
        public int Dir { get; set; }
        public Guid DocumentId { get; set; }
    }
}
