/*
 * Read-only view of a document: its id, ShortName and DocName.
 */
using System;

namespace Cat.Desktop.SDK.Services
{
    public interface IMNRDocument
    {
        Guid SplitDocumentId { get; }
        string ShortName { get; }
        string DocName { get; }
    }
}
