using Sector.Core;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Счётчики использования кассового блока: действие и вид («print», «act») дают счётчик
    /// cash_register_print_act в MetricsService. Start отмечает запуск модуля.
    /// </summary>
    public static class CashBlockMetricsService
    {
        public static bool IsStarted { get; private set; }

        public static void Start()
        {
            IsStarted = true;
            MetricsService.Inc("cash_register_start");
        }

        public static void Action(string action, string kind)
        {
            MetricsService.Inc("cash_register_" + action + "_" + kind);
        }
    }
}
