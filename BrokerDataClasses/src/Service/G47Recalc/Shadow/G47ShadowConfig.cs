using System;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Настройки теневого пересчёта.
    /// </summary>
    public class G47ShadowConfig
    {
        /// <summary>На сколько откладывается задание, когда сверку сейчас проводить нельзя.</summary>
        public TimeSpan PostponeDelay { get; set; } = TimeSpan.FromMinutes(10);
    }
}
