using System.Threading.Tasks;

namespace BrokerDataClasses.DeclarationSyncAudit
{
    /// <summary>
    /// Журнал аудита синхронизации деклараций.
    /// </summary>
    public interface IDeclarationAuditService
    {
        /// <summary>
        /// Удаляет устаревшие записи журнала.
        /// </summary>
        Task ClearOldEntries();
    }
}
