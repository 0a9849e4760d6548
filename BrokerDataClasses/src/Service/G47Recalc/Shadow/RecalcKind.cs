namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Способ запуска пересчёта гр.47.
    /// </summary>
    public enum RecalcKind
    {
        /// <summary>Главная кнопка пересчёта: ставки запрашиваются заново.</summary>
        BtnMain
    }
}
