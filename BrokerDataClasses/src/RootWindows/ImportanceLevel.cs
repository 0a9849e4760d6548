namespace BrokerDataClasses
{
    /// <summary>
    /// Важность результата проверки (ФЛК): Level1 - обратите внимание, Level2 - предупреждение,
    /// Level3 - критическая ошибка.
    /// </summary>
    public enum ImportanceLevel
    {
        Attention = 0,
        Warning = 1,
        Error = 2,
        Level1 = Attention,
        Level2 = Warning,
        Level3 = Error,
    }
}
