namespace BrokerDataClasses.Service.Dialogs
{
    /// <summary>
    /// Сторона, с которой стоит основная кнопка диалога.
    /// </summary>
    public enum PrimaryPlacement
    {
        Right,
        Left
    }
}
