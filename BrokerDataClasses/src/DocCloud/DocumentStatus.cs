namespace BrokerDataClasses.DocCloud
{
    /// <summary>
    /// Состояние регистрации документа в облаке.
    /// </summary>
    public enum DocumentStatus
    {
        NotRegistered,
        Registered
    }
}
