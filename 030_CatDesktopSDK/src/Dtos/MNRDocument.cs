using System;
using Cat.Desktop.SDK.Services;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Settable counterpart of the read-only IMNRDocument.
    /// </summary>
    public class MNRDocument : IMNRDocument
    {
        public Guid SplitDocumentId { get; set; }
        public string ShortName { get; set; }
        public string DocName { get; set; }
    }
}
