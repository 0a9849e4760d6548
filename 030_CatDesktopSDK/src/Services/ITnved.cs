using System;

namespace Cat.Desktop.SDK.Services
{
    /// <summary>
    /// A row of the TNVED tree as TreeService selects it.
    /// </summary>
    public interface ITnved
    {
        int Key { get; }
        string Code { get; }
        string TreeName { get; }
        string Name { get; }
        Guid? UnitId { get; }
        DateTime StartDate { get; }
        DateTime? EndDate { get; }
        int LangID { get; }
        bool Is10 { get; }
        int Parent { get; }
        int ViewOrder { get; }
    }
}
