using System;
using System.Threading.Tasks;

namespace BrokerDataClasses.DocSync
{
    /// <summary>
    /// Синхронизация заголовков деклараций с облаком: последняя версия в облаке записывается в локальную строку ДТ.
    /// </summary>
    public interface IDeclarationHeaderSyncService
    {
        /// <summary>
        /// Запрашивает заголовок декларации в облаке и записывает его версию локально.
        /// </summary>
        Task SyncHeader(Guid id);

        /// <summary>
        /// То же для всех деклараций организации (порциями).
        /// </summary>
        Task SyncHeaders();

        /// <summary>
        /// Локальный заголовок синхронизации с последним известным состоянием облака.
        /// </summary>
        Task<DeclarationSyncHeader> GetSyncHeader(Guid id);
    }
}
