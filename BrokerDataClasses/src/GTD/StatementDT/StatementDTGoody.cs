using Sector.Core;

namespace BrokerDataClasses.StatementDT
{
    /// <summary>
    /// Товар заявления к ДТ.
    /// </summary>
    public partial class StatementDTGoody : SaveObject
    {
    }
}
