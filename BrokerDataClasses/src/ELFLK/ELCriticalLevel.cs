namespace BrokerDataClasses
{
    /// <summary>
    /// Критичность ошибки электронной копии. Синонимы разных частей программы сведены к одному уровню.
    /// </summary>
    public enum ELCriticalLevel
    {
        Debug,
        Warning,
        clSoft = Warning,
        LevelProcessingPossible = Warning,
        Mistake,
        Error,
        ERROR = Error,
        clError = Error,
        Bug,
        FatalError,
        Fatal = FatalError,
        LevelFatal = FatalError,
        Critical = FatalError,
        Критическая = FatalError
    }
}
