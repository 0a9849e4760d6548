namespace BrokerDataClasses
{
    /// <summary>
    /// Статус результата ФЛК.
    /// </summary>
    public enum FLKStatus
    {
        None,
        Y,
        O,
        Ignore,
        Warning,
        Error,
        CrashError
    }
}
