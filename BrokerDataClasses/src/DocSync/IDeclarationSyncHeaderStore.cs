using System;
using System.Threading.Tasks;

namespace BrokerDataClasses.DocSync
{
    /// <summary>
    /// Локальные признаки синхронизации деклараций (столбцы строки ДТ).
    /// </summary>
    public interface IDeclarationSyncHeaderStore
    {
        /// <summary>
        /// Признаки строки ДТ; null - строки нет.
        /// </summary>
        Task<DeclarationSyncHeader> Read(Guid id);

        /// <summary>
        /// Пишет значение одного признака (имя столбца: DocumentCloudVersion, SyncDocumentCloudVersion,
        /// SyncDocumentCloudDateModified, IsLocalChangedOnly, IsCloudOnly, SyncStatus, OwnerBIN).
        /// </summary>
        Task Write(Guid id, string column, object value);
    }
}
