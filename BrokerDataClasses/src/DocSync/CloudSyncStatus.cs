namespace BrokerDataClasses.DocSync
{
    /// <summary>
    /// Признак синхронизации документа с облаком.
    /// </summary>
    public enum CloudSyncStatus
    {
        NoSync,
        Synced,
        Success
    }
}
