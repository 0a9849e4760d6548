/*
 * Implements the cloud operations over a CloudApiClient. Requests that identify an owner pass
 * through Owner, which fills in user, workplace and BIN from AppData before sending.
 * SaveDeclaration is the method that changes local state: once the cloud accepts a version, it
 * updates the GTD in memory and then writes the same four values to the header store. Validate and
 * GetVersions replace null arrays from the server with empty ones. Server and network failures
 * surface as the exceptions raised by CloudApiClient.
 */
using System;
using System.Threading.Tasks;
using BrokerDataClasses.DocCloud.Models;
using BrokerDataClasses.DocSync;
using BrokerDataClasses.Service;
using Cloud.Dto.v1;
using Cloud.SDK.Helpers;
using ValidationResult = BrokerDataClasses.DocCloud.Models.ValidationResult;

namespace BrokerDataClasses.DocCloud.Services
{
    /// <summary>
    /// Облако документов через CloudAPI v1 (адрес - CloudApiSettings.CloudUrl). После выгрузки версия облака
    /// пишется в документ и в его локальную строку (IDeclarationSyncHeaderStore).
    /// </summary>
    public partial class CloudService : ICloudService
    {
        public const string DeleteRoute = RoutesHelper.Declaration.BASE + "/delete";

        public const string RecoverRoute = RoutesHelper.Declaration.BASE + "/recover";

        public const string BranchRoute = RoutesHelper.Declaration.BASE + "/branch";

        private readonly CloudApiClient client;
        private readonly IDeclarationSyncHeaderStore store;

        public CloudService(IAccessTokenProviderService tokens, IDeclarationSyncHeaderStore store)
        {
            // Passing a lambda instead of the current address means a changed environment setting
            // is picked up without creating a new service.
            client = new CloudApiClient(() => CloudApiSettings.CloudUrl, tokens);
            this.store = store;
        }

        public Task RecoverDeclaration(Guid declarationId)
        {
            return client.Post<BaseResponse>(RecoverRoute, Owner(new DeclarationRecoveryRequest { Id = declarationId }));
        }

        public Task DeleteDeclaration(Guid declarationId)
        {
            return client.Post<BaseResponse>(DeleteRoute, Owner(new DeclarationDeleteRequest { Id = declarationId }));
        }

        public async Task SaveDeclaration(GTD gtd, DeclarationSaveAction action)
        {
            // VersionFrom and VersionTo describe one step from the document's current cloud
            // version; version 4 sends 4 and 5. Each call generates a new CorrelationId.
            var request = Owner(new DeclarationSaveRequest
            {
                CorrelationId = Guid.NewGuid(),
                Declaration = DeclarationCloudMapper.ToCloud(gtd),
                VersionFrom = gtd.DocumentCloudVersion,
                VersionTo = gtd.DocumentCloudVersion + 1,
                Action = ToCloud(action)
            });
            var response = await client.Post<DeclarationResponse>(RoutesHelper.Declaration.BASE, request);
            // The version the server returns is stored instead of VersionTo, so the document
            // follows whatever number the cloud assigned. If Post throws, none of these fields or
            // store rows change.
            gtd.DocumentCloudVersion = response.Version;
            gtd.SyncDocumentCloudVersion = response.Version;
            gtd.IsLocalChangedOnly = false;
            gtd.SyncStatus = CloudSyncStatus.Synced;
            // The store row is keyed by gtd.ID and receives the same four values set just above;
            // SyncStatus is written as its integer value.
            await store.Write(gtd.ID, "DocumentCloudVersion", response.Version);
            await store.Write(gtd.ID, "SyncDocumentCloudVersion", response.Version);
            await store.Write(gtd.ID, "IsLocalChangedOnly", false);
            await store.Write(gtd.ID, "SyncStatus", (int)CloudSyncStatus.Synced);
        }

        public async Task<GTDInfo> LoadDeclaration(Guid declarationId, int actualDocumentCloudVersion)
        {
            // Requests the given version explicitly, but the GTD records response.Version, not the
            // argument.
            var response = await client.Get<DeclarationResponse>(RoutesHelper.Declaration.BASE +
                "?declarationId=" + declarationId + "&version=" + actualDocumentCloudVersion);
            // A success envelope without a declaration is treated as a server error rather than as
            // an empty document.
            if (response.Declaration == null)
            {
                throw new ServiceException($"CloudAPI вернул ответ без декларации {declarationId}.");
            }
            GTD gtd = DeclarationCloudMapper.ToGTD(response.Declaration);
            gtd.DocumentCloudVersion = response.Version;
            gtd.SyncDocumentCloudVersion = response.Version;
            // Only GTD and Version are filled in; DTS1, DTS2, KDT and PGC stay null, which GTDInfo
            // reads as those documents being absent.
            return new GTDInfo { GTD = gtd, Version = response.Version };
        }

        public async Task<ValidationResult[]> Validate(Guid declarationId)
        {
            // Sends the program's short version as AppVersion along with the owner fields.
            var response = await client.Post<CloudValidationResponse>(RoutesHelper.Validator.EXECUTE,
                Owner(new ValidationRequest { Id = declarationId, AppVersion = AppData.ShortVERSION() }));
            return response.Result ?? new ValidationResult[0];
        }

        public async Task<int?> BranchFromVersion(Guid declarationId, int versionFrom)
        {
            // Returns whatever version the cloud reports in the branch response.
            var response = await client.Post<DeclarationResponse>(BranchRoute,
                new DeclarationRequest { DeclarationId = declarationId, Version = versionFrom });
            return response.Version;
        }

        public async Task<DeclarationVersionInfo[]> GetVersions(Guid declarationId)
        {
            var response = await client.Get<CloudDeclarationVersionsResponse>(RoutesHelper.Declaration.VERSIONS + "?documentId=" + declarationId);
            return response.Versions ?? new DeclarationVersionInfo[0];
        }

        /// <summary>
        /// Действие программы в вид сохранения CloudAPI (по нему облако записывает причину версии).
        /// </summary>
        private static Cloud.Dto.DeclarationSaveAction ToCloud(DeclarationSaveAction action)
        {
            // Several local reasons share one cloud kind; BeforeFLK and CheckAndEl both become
            // FLK. Any value not listed falls through to Save, so a new enum member is sent as
            // Save unless it is added here.
            switch (action)
            {
                case DeclarationSaveAction.BeforeFLK:
                case DeclarationSaveAction.CheckAndEl:
                    return Cloud.Dto.DeclarationSaveAction.FLK;
                case DeclarationSaveAction.AccessAccepting:
                    return Cloud.Dto.DeclarationSaveAction.Share;
                case DeclarationSaveAction.DocCountrolRights:
                    return Cloud.Dto.DeclarationSaveAction.AssignAuthor;
                case DeclarationSaveAction.DecNumberPopulating:
                    return Cloud.Dto.DeclarationSaveAction.Register;
                case DeclarationSaveAction.CloudSync:
                    return Cloud.Dto.DeclarationSaveAction.Sync;
                case DeclarationSaveAction.VersionRestore:
                case DeclarationSaveAction.MoveAsNew:
                    return Cloud.Dto.DeclarationSaveAction.Branch;
                case DeclarationSaveAction.BeforeVersionRestore:
                case DeclarationSaveAction.BranchOrRecover:
                    return Cloud.Dto.DeclarationSaveAction.BranchPresave;
                default:
                    return Cloud.Dto.DeclarationSaveAction.Save;
            }
        }

        /// <summary>
        /// OwnerBIN and LicenseBIN both take the active key's profile BIN, and both are null when
        /// there is no active key or profile. Returns the same object so it can wrap an initializer
        /// inline.
        /// </summary>
        private static T Owner<T>(T request) where T : BaseOwnerRequest
        {
            request.UserId = AppData.UserID;
            request.Workplace = AppData.ActiveKeyNum;
            request.LicenseBIN = AppData.ActiveKey?.Profile?.BIN;
            request.OwnerBIN = AppData.ActiveKey?.Profile?.BIN;
            return request;
        }
    }
}
