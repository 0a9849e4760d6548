/*
 * Read-only view of one row that links a group code to a document, with an exception flag, a
 * comment, optional validity dates, regime values and a direction number.
 */
using System;

namespace Cat.Desktop.SDK.Services
{
    public interface IMNRDocsTnvedCode
    {
        Guid SplitCodesID { get; }
        Guid DocId { get; }
        string GroupCode { get; }
        bool IsException { get; }
        string Comment { get; }
        DateTime? StartDate { get; }
        DateTime? EndDate { get; }
        bool? Regime { get; }
        string Regimes { get; }
        int Dir { get; }
        Guid DocumentId { get; }
    }
}
