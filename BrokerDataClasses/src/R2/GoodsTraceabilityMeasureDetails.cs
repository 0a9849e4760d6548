using Sector.Core;

namespace BrokerDataClasses.R2
{
    /// <summary>
    /// Сведения о количестве товара в единице измерения, используемой для прослеживаемости
    /// (графа 31.15, R2).
    /// </summary>
    public class GoodsTraceabilityMeasureDetails : SaveObject
    {
    }
}
