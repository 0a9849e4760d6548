using System;

namespace BrokerDataClasses.DocSync
{
    /// <summary>
    /// Заголовок синхронизации декларации: локальные признаки строки ДТ и последнее известное состояние её копии в облаке.
    /// </summary>
    public class DeclarationSyncHeader
    {
        public Guid Id { get; set; }

        public string NumId { get; set; }

        /// <summary>
        /// Строка ДТ есть в локальной базе.
        /// </summary>
        public bool ExistsLocally { get; set; }

        /// <summary>
        /// Версия облака, с которой совпадает локальная копия.
        /// </summary>
        public int DocumentCloudVersion { get; set; }

        /// <summary>
        /// Последняя версия в облаке по последней синхронизации заголовка.
        /// </summary>
        public int SyncDocumentCloudVersion { get; set; }

        public DateTime? SyncDocumentCloudDateModified { get; set; }

        public bool IsLocalChangedOnly { get; set; }

        public bool IsCloudOnly { get; set; }

        public CloudSyncStatus SyncStatus { get; set; }

        public DateTime? DateModified { get; set; }

        /// <summary>
        /// Декларация удалена в облаке (по последней синхронизации заголовка).
        /// </summary>
        public bool IsRemotelyDeleted { get; set; }

        /// <summary>
        /// Соотношение копий: удалена в облаке; есть только в облаке; обе нулевые; совпадают;
        /// изменена только локальная; изменено только облако; изменены обе; локальная версия новее облачной (рассинхронизация).
        /// </summary>
        public DeclarationSyncState ToDeclarationSyncState()
        {
            if (IsRemotelyDeleted)
                return DeclarationSyncState.RemotelyDeleted;
            if (!ExistsLocally || IsCloudOnly)
                return DeclarationSyncState.CloudOnly;
            if (DocumentCloudVersion == 0 && SyncDocumentCloudVersion == 0)
                return DeclarationSyncState.BothLocalAndRemoteZero;
            if (DocumentCloudVersion > SyncDocumentCloudVersion)
                return DeclarationSyncState.OutOfSync;
            if (DocumentCloudVersion == SyncDocumentCloudVersion)
                return IsLocalChangedOnly ? DeclarationSyncState.OnyLocalChanged : DeclarationSyncState.UpToDate;
            return IsLocalChangedOnly ? DeclarationSyncState.BothChangedCanBeResolved : DeclarationSyncState.RemotelyChangedNoConflict;
        }
    }
}
