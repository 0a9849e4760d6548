namespace BrokerDataClasses.DeclarationSyncAudit.Enums
{
    /// <summary>
    /// Вид состояния в записи журнала синхронизации: по нему окно выбирает шаблон панели.
    /// </summary>
    public enum DeclarationAuditStateType
    {
        Ok,
        Exception,
        SyncHeader
    }
}
