namespace BrokerDataClasses.DocSync
{
    /// <summary>
    /// Соотношение локальной и облачной копий декларации перед синхронизацией.
    /// </summary>
    public enum DeclarationSyncState
    {
        UpToDate,
        RemotelyDeleted,
        CloudOnly,
        RemotelyChangedNoConflict,
        BothLocalAndRemoteZero,
        OnyLocalChanged,
        BothChangedCanBeResolved,
        OutOfSync
    }
}
