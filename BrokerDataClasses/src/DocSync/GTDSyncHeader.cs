using System;
using System.Data;

namespace BrokerDataClasses.DocSync
{
    /// <summary>
    /// Заголовок синхронизации из строки списка ДТ (столбцы таблицы GTD) и состояние строки в списке «Мои ДТ».
    /// </summary>
    public class GTDSyncHeader : DeclarationSyncHeader
    {
        /// <summary>
        /// Признаки синхронизации из текущей строки выборки по таблице GTD (ID, NumID, DocumentCloudVersion, SyncDocumentCloudVersion,
        /// SyncDocumentCloudDateModified, IsCloudOnly, IsLocalChangedOnly, DateModified, SyncStatus).
        /// </summary>
        public static GTDSyncHeader FromDataReader(IDataRecord r)
        {
            return new GTDSyncHeader
            {
                Id = r.GetGuid(r.GetOrdinal("ID")),
                NumId = (r["NumID"] as string)?.Trim(),
                ExistsLocally = true,
                DocumentCloudVersion = Convert.ToInt32(r["DocumentCloudVersion"]),
                SyncDocumentCloudVersion = Convert.ToInt32(r["SyncDocumentCloudVersion"]),
                SyncDocumentCloudDateModified = r["SyncDocumentCloudDateModified"] as DateTime?,
                IsCloudOnly = Convert.ToBoolean(r["IsCloudOnly"]),
                IsLocalChangedOnly = Convert.ToBoolean(r["IsLocalChangedOnly"]),
                DateModified = r["DateModified"] as DateTime?,
                SyncStatus = (CloudSyncStatus)Convert.ToInt32(r["SyncStatus"])
            };
        }

        /// <summary>
        /// Состояние строки: есть только в облаке или в облаке более новая версия - Load (откроется загрузкой из облака),
        /// иначе Mine. Без интернета состояние облака неизвестно: в облаке лишь строки, которых нет локально.
        /// </summary>
        public DocState ToDocState(bool noInternet)
        {
            DeclarationSyncState state = ToDeclarationSyncState();
            if (state == DeclarationSyncState.CloudOnly)
                return DocState.Load;
            if (noInternet)
                return DocState.Mine;
            return state == DeclarationSyncState.RemotelyChangedNoConflict || state == DeclarationSyncState.BothChangedCanBeResolved
                ? DocState.Load
                : DocState.Mine;
        }
    }
}
