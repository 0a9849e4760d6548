namespace BrokerDataClasses.DeclarationSyncAudit.Enums
{
    /// <summary>
    /// Откуда пришла запись журнала синхронизации.
    /// </summary>
    public enum DeclarationAuditSource
    {
        Broker,
        BrokerSave
    }
}
