namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Итог сверки задания.
    /// </summary>
    public enum G47ShadowOutcome
    {
        /// <summary>Старый и новый механизмы дали одинаковую гр.47.</summary>
        Matched,

        /// <summary>Результаты разошлись (расхождения в G47ShadowResult.Error.Diffs).</summary>
        Mismatched,

        /// <summary>Сверка упала (исключения в G47ShadowResult.Error.Exceptions).</summary>
        Failed,

        /// <summary>Сверка отложена (причина в G47ShadowResult.Reason), задание вернулось в очередь.</summary>
        Postponed
    }
}
