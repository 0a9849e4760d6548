using System;
using Cat.Desktop.SDK.Services;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Settable counterpart of the read-only IMNRNormAct.
    /// </summary>
    public class MNRNormAct : IMNRNormAct
    {
        public Guid SplitNormActID { get; set; }
        public string Name { get; set; }
        public string Nomer { get; set; }
        public DateTime? StartDate { get; set; }
    }
}
