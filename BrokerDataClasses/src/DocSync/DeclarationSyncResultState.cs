namespace BrokerDataClasses.DocSync
{
    /// <summary>
    /// Итог синхронизации декларации с облаком (DeclarationSyncService.EvaluateSyncResult, MainWindow.EndSync).
    /// </summary>
    public enum DeclarationSyncResultState
    {
        Unknown,
        Success,
        PartialSuccess,
        CloudOnly,
        CloudError,
        ServerError
    }
}
