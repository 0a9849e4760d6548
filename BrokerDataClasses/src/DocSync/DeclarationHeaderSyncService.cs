/*
 * Fetches declaration headers from the cloud, one by ID or, in pages, all for the active key's
 * BIN. It keeps the latest header per ID in a static dictionary shared across instances. Cloud
 * version and date are written to the store only for declarations with a local row, and
 * GetSyncHeader merges that row with the cached header.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using BrokerDataClasses.DocCloud;
using BrokerDataClasses.Service;
using Cloud.Dto.v1;

namespace BrokerDataClasses.DocSync
{
    /// <summary>
    /// Заголовки деклараций из CloudAPI (адрес - CloudApiSettings.CloudUrl). Версия и дата облака пишутся в локальную
    /// строку ДТ; последний заголовок облака (признак удаления, версия декларации без локальной строки) держится
    /// в памяти процесса до следующей синхронизации.
    /// </summary>
    public class DeclarationHeaderSyncService : IDeclarationHeaderSyncService
    {
        public const string HeaderRoute = Cloud.SDK.Helpers.RoutesHelper.Declaration.BASE + "/header";

        public const string SyncRoute = Cloud.SDK.Helpers.RoutesHelper.Declaration.BASE + "/sync";

        /// <summary>
        /// Последние полученные заголовки облака (null - в облаке декларации нет).
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, CloudDeclarationHeader> CloudHeaders = new ConcurrentDictionary<Guid, CloudDeclarationHeader>();

        private readonly CloudApiClient client;
        private readonly IDeclarationSyncHeaderStore store;

        public DeclarationHeaderSyncService(IAccessTokenProviderService tokens, IDeclarationSyncHeaderStore store)
        {
            client = new CloudApiClient(() => CloudApiSettings.CloudUrl, tokens);
            this.store = store;
        }

        public async Task SyncHeader(Guid id)
        {
            var response = await client.Get<CloudDeclarationHeaderResponse>(HeaderRoute + "?id=" + id);
            await Apply(id, response.Header);
        }

        public async Task SyncHeaders()
        {
            // Each request starts after the previous portion's MaxRowId, and the loop stops on an
            // empty portion or once the running count reaches TotalCount; with TotalCount 250 and
            // portions of 100, it stops after the third call, when read is 250.
            long startRowId = 0;
            int read = 0;
            while (true)
            {
                var response = await client.Post<CloudDeclarationSyncResponse>(SyncRoute, new DeclarationSyncRequest
                {
                    BIN = AppData.ActiveKey?.Profile?.BIN,
                    StartRowId = startRowId
                });
                CloudDeclarationHeader[] headers = response.Headers ?? new CloudDeclarationHeader[0];
                foreach (CloudDeclarationHeader header in headers)
                {
                    // Only declarations with a local row are applied, so the bulk sync never
                    // caches headers of cloud-only declarations, while SyncHeader does.
                    if (await store.Read(header.Id) != null)
                    {
                        await Apply(header.Id, header);
                    }
                }
                read += headers.Length;
                if (headers.Length == 0 || read >= response.TotalCount)
                {
                    break;
                }
                startRowId = response.MaxRowId;
            }
        }

        public async Task<DeclarationSyncHeader> GetSyncHeader(Guid id)
        {
            CloudHeaders.TryGetValue(id, out CloudDeclarationHeader cloud);
            // With no local row, the header is built from the cache; ExistsLocally stays false,
            // which ToDeclarationSyncState turns into CloudOnly unless the declaration is remotely
            // deleted.
            DeclarationSyncHeader header = await store.Read(id) ?? new DeclarationSyncHeader
            {
                Id = id,
                NumId = cloud?.Number,
                SyncDocumentCloudVersion = cloud?.Version ?? 0,
                SyncDocumentCloudDateModified = cloud?.DateModified
            };
            // Always recomputed from the cache, overriding the store; an uncached ID or a cached
            // null reads as not deleted.
            header.IsRemotelyDeleted = cloud != null && cloud.IsDeleted;
            return header;
        }

        private async Task Apply(Guid id, CloudDeclarationHeader header)
        {
            // Cached before the local check, with null headers kept too, so a declaration that is
            // not in the cloud is remembered as well.
            CloudHeaders[id] = header;
            if (await store.Read(id) == null)
            {
                return;
            }
            await store.Write(id, "SyncDocumentCloudVersion", header?.Version ?? 0);
            await store.Write(id, "SyncDocumentCloudDateModified", header?.DateModified);
        }
    }
}
