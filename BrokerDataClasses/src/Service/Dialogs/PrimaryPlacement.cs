namespace BrokerDataClasses.Service.Dialogs
{
    /// <summary>
    /// Сторона, с которой стоит основная кнопка диалога.
    /// </summary>
    public enum PrimaryPlacement
    {
        Right,
        Left,
        /// <summary>
        /// Основная кнопка стоит на стороне кнопки отмены (справа).
        /// </summary>
        Cancel
    }
}
