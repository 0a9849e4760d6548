using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Документ программы (ДТ и др.): владелец записей граф, передаётся им в конструктор.
    /// </summary>
    public partial class BrokerSaveObject : SaveObject
    {
    }
}
