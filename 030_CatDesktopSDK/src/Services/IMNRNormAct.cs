/*
 * Read-only view of an act record: its id, Name, Nomer and optional StartDate.
 */
using System;

namespace Cat.Desktop.SDK.Services
{
    public interface IMNRNormAct
    {
        Guid SplitNormActID { get; }
        string Name { get; }
        string Nomer { get; }
        DateTime? StartDate { get; }
    }
}
