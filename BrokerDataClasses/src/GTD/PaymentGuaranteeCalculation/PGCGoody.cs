using Sector.Core;

namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    /// <summary>
    /// Товар расчёта обеспечения (ПГЦ).
    /// </summary>
    public partial class PGCGoody : GTDGoody
    {
    }
}
