namespace BrokerDataClasses.Service.G47Recalc
{
    /// <summary>
    /// Выбор механизма пересчёта гр.47: новый (G47RecalcOrchestrator) или старый (GTDGoody.CalcG47Lines).
    /// </summary>
    public static class G47RecalcRouting
    {
        public static bool UseNewMechanism { get; set; }
    }
}
