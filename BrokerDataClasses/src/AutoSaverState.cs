namespace BrokerDataClasses
{
    /// <summary>
    /// Состояние автосохранения: ждёт следующего раза или пишет файл документа.
    /// </summary>
    public enum AutoSaverState
    {
        Waiting,
        Caching
    }
}
