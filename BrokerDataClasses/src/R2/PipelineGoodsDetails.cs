using Sector.Core;

namespace BrokerDataClasses.R2
{
    /// <summary>
    /// Сведения о товаре, перемещаемом трубопроводным транспортом (графа 31, R2).
    /// </summary>
    public class PipelineGoodsDetails : SaveObject
    {
    }
}
