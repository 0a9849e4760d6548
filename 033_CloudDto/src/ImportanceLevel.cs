namespace Cloud.Dto
{
    /// <summary>
    /// Implicit values rise with severity: Attention 0, Warning 1, Error 2.
    /// </summary>
    public enum ImportanceLevel
    {
        /// <summary>
        /// Внимание
        /// </summary>
        Attention = 0,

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
