using Sector.Core;

namespace BrokerDataClasses.R2
{
    /// <summary>
    /// Сведения о передаче электроэнергии по товару (графа 31, R2).
    /// </summary>
    public class ElectricPowerTransferDetails : SaveObject
    {
    }
}
