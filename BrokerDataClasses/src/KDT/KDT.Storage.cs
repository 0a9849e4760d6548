using Sector.Core;

namespace BrokerDataClasses.KDT
{
    /// <summary>
    /// КДТ в таблице KDT (не в таблице GTD своего базового класса), с декларацией, которую она корректирует.
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "KDT", IsHistoryTable = false)]
    public partial class KDT
    {
    }
}
