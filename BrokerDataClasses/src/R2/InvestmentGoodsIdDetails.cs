using Sector.Core;

namespace BrokerDataClasses.R2
{
    /// <summary>
    /// Сведения о товаре инвестиционного проекта (графа 31, R2).
    /// </summary>
    public class InvestmentGoodsIdDetails : SaveObject
    {
    }
}
