namespace Cloud.SDK.Enums
{
    /// <summary>
    /// Levels are declared in rising severity with implicit values 0, 1, 2, so inserting or
    /// reordering members changes the stored number of every later level.
    /// </summary>
    public enum ImportanceLevel
    {
        /// <summary>
        /// Внимание
        /// </summary>
        Attention,

        /// <summary>
        /// Предупреждение
        /// </summary>
        Warning,

        /// <summary>
        /// Ошибка
        /// </summary>
        Error
    }
}
