namespace BrokerDataClasses.Service.G47Recalc.Diagnostics
{
    /// <summary>
    /// Замеры времени пересчёта гр.47; выключаются в прогонах, где они не нужны.
    /// </summary>
    public static class G47PerfLog
    {
        public static bool Enabled { get; set; }
    }
}
