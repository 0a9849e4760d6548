using System;
using System.Linq;
using System.Threading.Tasks;
using BrokerDataClasses.DocCloud.Models;
using BrokerDataClasses.DocCloud.Services;
using BrokerDataClasses.DocSync;

namespace BrokerDataClasses
{
    /// <summary>
    /// Признаки синхронизации ДТ с облаком и их запись в строку ДТ (IDeclarationSyncHeaderStore из контейнера).
    /// </summary>
    public partial class GTD
    {
        /// <summary>
        /// Последняя версия в облаке по последней синхронизации заголовка.
        /// </summary>
        public int SyncDocumentCloudVersion { get; set; }

        public DateTime? SyncDocumentCloudDateModified { get; set; }

        /// <summary>
        /// Есть локальные изменения, не выгруженные в облако.
        /// </summary>
        public bool IsLocalChangedOnly { get; set; }

        /// <summary>
        /// Декларация есть только в облаке (локально лишь строка списка).
        /// </summary>
        public bool IsCloudOnly { get; set; }

        public CloudSyncStatus SyncStatus { get; set; }

        /// <summary>
        /// БИН организации-владельца декларации в облаке.
        /// </summary>
        public string OwnerBIN { get; set; }

        public Task UpdateDocumentCloudVersion(int version)
        {
            DocumentCloudVersion = version;
            return WriteSyncValue("DocumentCloudVersion", version);
        }

        public Task UpdateSyncDocumentCloudVersion(int version)
        {
            SyncDocumentCloudVersion = version;
            return WriteSyncValue("SyncDocumentCloudVersion", version);
        }

        public Task SetSyncStatus(CloudSyncStatus status)
        {
            SyncStatus = status;
            return WriteSyncValue("SyncStatus", (int)status);
        }

        public Task SetIsCloudOnly(bool value)
        {
            IsCloudOnly = value;
            return WriteSyncValue("IsCloudOnly", value);
        }

        public Task SetOwnerBIN(string bin)
        {
            OwnerBIN = bin;
            return WriteSyncValue("OwnerBIN", bin);
        }

        public Task SetIsLocalChangedOnlyAsync(bool value)
        {
            IsLocalChangedOnly = value;
            return WriteSyncValue("IsLocalChangedOnly", value);
        }

        /// <summary>
        /// Признак локальных изменений из строки ДТ (в документе - его значение при загрузке).
        /// </summary>
        public async Task<bool> GetIsLocalChangedOnly()
        {
            DeclarationSyncHeader header = await Bootstrap.Container.Resolve<IDeclarationSyncHeaderStore>().Read(ID);
            return header?.IsLocalChangedOnly ?? IsLocalChangedOnly;
        }

        /// <summary>
        /// Ключи товарам без ключа (0): по порядку, после наибольшего ключа.
        /// </summary>
        public void SetGoodsKeys()
        {
            foreach (GTDGoody goody in Goodys.Concat(ListGoodys).Where(g => g.Key == 0))
            {
                goody.Key = Goodys.Concat(ListGoodys).Max(g => g.Key) + 1;
            }
        }

        /// <summary>
        /// Изменены обе копии: облачная версия записывается локально под ID декларации, а этот документ
        /// (локальные изменения) становится новой декларацией с новым ID, ещё не выгруженной в облако.
        /// </summary>
        public async Task<DeclarationConflictResolveResult> ResolveSyncConflict(DeclarationSyncContext context)
        {
            using (IContainer scope = Bootstrap.Container.CreateScope())
            {
                var cloudService = scope.Resolve<ICloudService>();
                var headerSyncService = scope.Resolve<IDeclarationHeaderSyncService>();
                var store = scope.Resolve<IDeclarationSyncHeaderStore>();

                DeclarationSyncHeader header = await headerSyncService.GetSyncHeader(ID);
                GTDInfo cloud = await cloudService.LoadDeclaration(ID, header.SyncDocumentCloudVersion);
                var result = new DeclarationConflictResolveResult
                {
                    CloudId = ID,
                    CloudNumId = cloud.GTD.NumID,
                    CloudDateModified = header.SyncDocumentCloudDateModified,
                    LocalDateModified = header.DateModified
                };

                cloud.GTD.TakeStoredState(this);
                await Task.Run(() => cloud.GTD.Save());
                await store.Write(ID, "DocumentCloudVersion", cloud.Version);
                await store.Write(ID, "IsLocalChangedOnly", false);
                await store.Write(ID, "SyncStatus", (int)CloudSyncStatus.Synced);

                ID = Guid.NewGuid();
                IsStored = false;
                DocumentCloudVersion = 0;
                SyncDocumentCloudVersion = 0;
                IsLocalChangedOnly = true;
                SyncStatus = CloudSyncStatus.NoSync;
                await Task.Run(() => Save());

                result.LocalId = ID;
                result.LocalNumId = NumID;
                return result;
            }
        }

        private Task WriteSyncValue(string column, object value)
        {
            return Bootstrap.Container.Resolve<IDeclarationSyncHeaderStore>().Write(ID, column, value);
        }
    }
}
