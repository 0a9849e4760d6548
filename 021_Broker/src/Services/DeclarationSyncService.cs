/*
 * Keeps a local declaration in step with its cloud copy when it is opened, saved, or put through a
 * save action, and writes an audit entry for each pass. Each public Sync method first refreshes
 * the sync header from the server through IDeclarationHeaderSyncService. It then reads the header
 * back, converts it to a DeclarationSyncState and switches on that state to recover, download,
 * upload or resolve a conflict through ICloudService and the GTD itself. Network failures (service
 * unavailable, internet, service and timeout exceptions) are handled apart from other errors, and
 * modal windows owned by the constructor's window report failures and conflicts. An audit builder
 * made per pass gets a result and is saved in a finally block unless a branch saved it first;
 * after a successful remote recovery the audit is saved and the method calls itself again so the
 * fresh state is evaluated.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using BrokerDataClasses;
using BrokerDataClasses.DeclarationSyncAudit;
using BrokerDataClasses.DeclarationSyncAudit.Enums;
using BrokerDataClasses.DeclarationSyncAudit.Models;
using BrokerDataClasses.DocCloud;
using BrokerDataClasses.DocCloud.Models;
using BrokerDataClasses.DocCloud.Services;
using BrokerDataClasses.DocSync;
using BrokerDataClasses.DTS;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using BrokerDataClasses.Service;
using Core;
using Sector.Core;

namespace Broker.Services
{
    using DTS = BrokerDataClasses.DTS.DTS;
    using GTD = BrokerDataClasses.GTD;
    using KDTKTS = BrokerDataClasses.KDTKTS.KDTKTS;
    using PGC = BrokerDataClasses.PaymentGuaranteeCalculation.PGC;

    /// <summary>
    /// Holds only the owner window; each call resolves its services from a new container scope that
    /// the using block disposes when the call ends, so one instance can serve repeated calls.
    /// </summary>
    public class DeclarationSyncService
    {
        /// <summary>
        /// Set as Owner of every error and conflict window shown here, so those modal dialogs
        /// belong to this window.
        /// </summary>
        private readonly Window _ownerForModals;

        public DeclarationSyncService(Window ownerForModals)
        {
            _ownerForModals = ownerForModals;
        }

        /// <summary>
        /// Runs before a declaration is opened and returns which id to open and whether to cancel;
        /// DeclarationIdToUse starts as the given id and changes only when the user keeps the local
        /// side of a resolved conflict. Throws when the user is not authorized. Windows are created
        /// and shown with ShowDialog, so it must be awaited on a thread that can host WPF windows.
        /// </summary>
        public async Task<DeclarationSyncOverOpenResult> SyncOverOpen(Guid id)
        {
            if (!AppData.IsAuthorized)
                throw new InvalidOperationException("Пользователь не авторизован");

            var result = new DeclarationSyncOverOpenResult
            {
                DeclarationIdToUse = id
            };

            using (var scope = Bootstrap.Container.CreateScope())
            {
                var cloudService = scope.Resolve<ICloudService>();
                var declarationHeaderSyncService = scope.Resolve<IDeclarationHeaderSyncService>();
                var declarationAuditService = scope.Resolve<IDeclarationAuditService>();

                // Network failure flags read by the state switch: a web error blocks downloads and
                // uploads, and isNoInternet picks the audit result (cloud-only versus server
                // error).
                var isWebErrorOccured = false;
                var isNoInternet = false;
                try
                {
                    await declarationHeaderSyncService.SyncHeader(id);
                }
                catch (Exception ex)
                {
                    // Network failures are absorbed so the declaration can still be handled from
                    // the last stored header; for example a TimeoutException sets
                    // isWebErrorOccured and leaves isNoInternet false, while an InternetException
                    // sets both. Any other exception closes the document lock for this GTD id on a
                    // pool thread and is rethrown.
                    if (ex is ServiceUnavailableException || ex is InternetException || ex is ServiceException ||
                        ex is TimeoutException)
                    {
                        isWebErrorOccured = true;
                        isNoInternet = ex is InternetException;
                    }
                    else
                    {
                        await Task.Run(() => DocLocker.Close(id, DocumentType.GTD));
                        throw;
                    }
                }

                // Read after the refresh attempt, so after a network failure the state comes from
                // whatever header was stored before; the audit builder takes this header as its
                // starting point.
                var syncHeader = await declarationHeaderSyncService.GetSyncHeader(id);
                var declarationSyncState = syncHeader.ToDeclarationSyncState();
                var auditBuilder =
                    DeclarationAuditModelBuilder.ForSource(DeclarationAuditSource.Broker, syncHeader);

                try
                {
                    // Any state with no case below reaches default and throws; the states listed
                    // with when-guards are covered for both values of isWebErrorOccured.
                    switch (declarationSyncState)
                    {
                        case DeclarationSyncState.UpToDate:
                        {
                            auditBuilder.SetUpToDateResult();
                            break;
                        }
                        case DeclarationSyncState.RemotelyDeleted:
                        {
                            var isRecoveryFailed = false;
                            try
                            {
                                // With a web error recovery is not attempted; throwing here sends
                                // control into the catch below, so the user gets the same deletion
                                // message as when RecoverDeclaration itself fails.
                                if (isWebErrorOccured)
                                    throw new InvalidOperationException();

                                await cloudService.RecoverDeclaration(id);
                            }
                            catch
                            {
                                // The bare catch takes any failure of recovery, shows a modal
                                // error, cancels opening and records the deleted result, which the
                                // finally block then saves.
                                var errorWindow = new Broker.DocSync.DeclarationSyncErrorWindow(
                                    "Ошибка при открытии декларации",
                                    $"Декларация ({id}) была удалена и не может быть открыта.")
                                {
                                    Owner = _ownerForModals
                                };
                                errorWindow.ShowDialog();
                                result.CancelOpening = true;
                                isRecoveryFailed = true;
                                auditBuilder.SetDeletedResult();
                            }

                            // After a successful recovery the audit entry is saved first, so the
                            // finally block skips it, and the method restarts for the same id to
                            // evaluate the header afresh; the recursive call's result is returned
                            // as is.
                            if (!isRecoveryFailed)
                            {
                                auditBuilder.SetRecoveredResult();
                                await auditBuilder.SaveWrapped((x) => declarationAuditService.SaveEntry(x));
                                return await SyncOverOpen(id);
                            }

                            break;
                        }
                        // A cloud-only declaration cannot be downloaded while the cloud is
                        // unreachable, so opening is cancelled after the message; the audit result
                        // tells an internet failure from a server failure.
                        case DeclarationSyncState.CloudOnly when isWebErrorOccured:
                        {
                            var errorWindow = new Broker.DocSync.DeclarationSyncErrorWindow(
                                "Ошибка при открытии декларации",
                                "ДТ временно недоступна — синхронизацию с облаком выполнить не удалось. Проверьте подключение к интернету.")
                            {
                                Owner = _ownerForModals
                            };
                            errorWindow.ShowDialog();
                            result.CancelOpening = true;

                            if (isNoInternet)
                                auditBuilder.SetCloudOnlyResult();
                            else
                                auditBuilder.SetServerErrorResult();

                            break;
                        }
                        // Downloads the declaration at the header's cloud version. The GTD is
                        // saved locally on a pool thread before its related documents, and the
                        // version updates and the Synced status run only after both saves succeed.
                        // A CloudOnly declaration is then flagged as no longer cloud-only.
                        case DeclarationSyncState.CloudOnly when !isWebErrorOccured:
                        case DeclarationSyncState.RemotelyChangedNoConflict when !isWebErrorOccured:
                        {
                            var gtdInfo = await cloudService.LoadDeclaration(id, syncHeader.SyncDocumentCloudVersion);

                            await Task.Run(() => { gtdInfo.GTD.Save(); });
                            await SaveRelationDocumentsToLocal(gtdInfo);

                            await gtdInfo.GTD.UpdateDocumentCloudVersion(syncHeader.SyncDocumentCloudVersion);
                            await gtdInfo.GTD.UpdateSyncDocumentCloudVersion(syncHeader.SyncDocumentCloudVersion);
                            await gtdInfo.GTD.SetSyncStatus(CloudSyncStatus.Synced);

                            if (declarationSyncState == DeclarationSyncState.CloudOnly)
                                await gtdInfo.GTD.SetIsCloudOnly(false);

                            break;
                        }
                        // Uploads the local copy: the GTD is built with the id and IsLoaded false,
                        // loaded on a pool thread and given SetGoodsKeys before the upload. An
                        // OwnerConflictException is swallowed, so opening goes on with the local
                        // copy and no owner BIN is set; for OnyLocalChanged the active key's
                        // profile BIN is recorded only after a successful upload. No audit result
                        // is set here, so the finally block fills it from a fresh header.
                        case DeclarationSyncState.BothLocalAndRemoteZero when !isWebErrorOccured:
                        case DeclarationSyncState.OnyLocalChanged when !isWebErrorOccured:
                        {
                            var doc = await Task.Run(() =>
                            {
                                var gtd = new GTD {ID = id, IsLoaded = false};
                                gtd.Load();
                                gtd.SetGoodsKeys();
                                return gtd;
                            });

                            try
                            {
                                await cloudService.SaveDeclaration(doc, DeclarationSaveAction.SaveDoc);

                                if (declarationSyncState == DeclarationSyncState.OnyLocalChanged)
                                    await doc.SetOwnerBIN(AppData.ActiveKey.Profile.BIN);
                            }
                            catch (OwnerConflictException)
                            {
                                // ignored
                            }
                            break;
                        }
                        // Loaded without SetGoodsKeys and resolved with NoContext. The resolution
                        // yields a local and a cloud side, each with its own id and number id; one
                        // audit entry records the resolution on the original builder and a second,
                        // built with ForConflictResult, records the header of the local side. Both
                        // are saved before the dialog, so the finally block has nothing left to
                        // save.
                        case DeclarationSyncState.BothChangedCanBeResolved:
                        {
                            var doc = await Task.Run(() =>
                            {
                                var gtd = new GTD {ID = id, IsLoaded = false};
                                gtd.Load();
                                return gtd;
                            });
                            var conflictResolveResult = await doc.ResolveSyncConflict(DeclarationSyncContext.NoContext);

                            auditBuilder.SetConflictResolvedResult(conflictResolveResult.LocalNumId);
                            await auditBuilder.SaveWrapped((x) => declarationAuditService.SaveEntry(x));

                            var localConflictResultAuditBuilder = DeclarationAuditModelBuilder.ForConflictResult(DeclarationAuditSource.Broker,
                                conflictResolveResult.LocalId, conflictResolveResult.CloudNumId);
                            localConflictResultAuditBuilder.SetResult(await declarationHeaderSyncService.GetSyncHeader(conflictResolveResult.LocalId));
                            await localConflictResultAuditBuilder.SaveWrapped((x) => declarationAuditService.SaveEntry(x));


                            var conflictResolveDlg = new Broker.DocSync.DeclarationSyncConflictWindow(
                                conflictResolveResult.LocalNumId, conflictResolveResult.LocalDateModified,
                                conflictResolveResult.CloudNumId, conflictResolveResult.CloudDateModified)
                            {
                                Owner = _ownerForModals
                            };
                            // ShowDialog returns a nullable bool; both false and null cancel
                            // opening. Staying on the cloud restarts the whole check for the cloud
                            // id, otherwise the local id is opened.
                            var dialogResult = conflictResolveDlg.ShowDialog();
                            if (dialogResult != true)
                            {
                                result.CancelOpening = true;
                                break;
                            }

                            if (conflictResolveDlg.IsStayOnCloud)
                                return await SyncOverOpen(conflictResolveResult.CloudId);

                            result.DeclarationIdToUse = conflictResolveResult.LocalId;
                            break;
                        }
                        // With a web error these states leave the local copy unchanged and opening
                        // goes ahead; only the audit result records whether the internet or the
                        // server failed.
                        case DeclarationSyncState.RemotelyChangedNoConflict when isWebErrorOccured:
                        case DeclarationSyncState.BothLocalAndRemoteZero when isWebErrorOccured:
                        case DeclarationSyncState.OnyLocalChanged when isWebErrorOccured:
                        {
                            if (isNoInternet)
                                auditBuilder.SetCloudOnlyResult();
                            else
                                auditBuilder.SetServerErrorResult();

                            break;
                        }
                        default:
                            throw new UnexpectedDeclarationSyncStateException(declarationSyncState);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from a branch, the recursive calls included, is recorded on
                    // this builder and rethrown; the finally block then saves it unless it was
                    // already saved.
                    auditBuilder.SetExceptionResult(ex);
                    throw;
                }
                finally
                {
                    // Saves this pass's audit entry if no branch saved it; when no result was set,
                    // the result is taken from a header read now, which reflects any changes made
                    // above.
                    if (!auditBuilder.IsSaved())
                    {
                        if (!auditBuilder.HasResult())
                            auditBuilder.SetResult(await declarationHeaderSyncService.GetSyncHeader(id));

                        await auditBuilder.SaveWrapped((x) => declarationAuditService.SaveEntry(x));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Syncs after a local save of the given GTD, passing the caller's context to conflict
        /// resolution. A failed header refresh ends the method: network failures are audited with
        /// the BrokerSave source and rethrown, while other exceptions are rethrown without an audit
        /// entry.
        /// </summary>
        public async Task SyncOverSave(GTD gtd, DeclarationSyncContext context)
        {
            if (!AppData.IsAuthorized)
                throw new InvalidOperationException("Пользователь не авторизован");

            using (var scope = Bootstrap.Container.CreateScope())
            {
                var dtSyncService = scope.Resolve<IDeclarationHeaderSyncService>();
                var cloudService = scope.Resolve<ICloudService>();
                var declarationAuditService = scope.Resolve<IDeclarationAuditService>();

                try
                {
                    await dtSyncService.SyncHeader(gtd.ID);
                }
                catch (Exception ex)
                {
                    if (ex is ServiceUnavailableException || ex is InternetException || ex is ServiceException ||
                        ex is TimeoutException)
                    {
                        // A separate builder is used because this pass never reaches the switch;
                        // its result rests on the header stored before the failed refresh.
                        var syncHeader = await dtSyncService.GetSyncHeader(gtd.ID);
                        var auditBuilder = DeclarationAuditModelBuilder.ForSource(DeclarationAuditSource.BrokerSave, syncHeader);
                        if (ex is InternetException)
                            auditBuilder.SetCloudOnlyResult();
                        else
                            auditBuilder.SetServerErrorResult();

                        await auditBuilder.SaveWrapped((x) => declarationAuditService.SaveEntry(x));
                    }

                    throw;
                }

                // Reached only when the header refresh succeeded, so no branch below has to
                // consider a web error.
                var syncHeader2 = await dtSyncService.GetSyncHeader(gtd.ID);
                var declarationSyncState = syncHeader2.ToDeclarationSyncState();
                var auditBuilder2 = DeclarationAuditModelBuilder.ForSource(DeclarationAuditSource.BrokerSave,
                    syncHeader2);

                try
                {
                    switch (declarationSyncState)
                    {
                        case DeclarationSyncState.UpToDate:
                        {
                            auditBuilder2.SetUpToDateResult();
                            break;
                        }
                        case DeclarationSyncState.RemotelyDeleted:
                        {
                            // A failed recovery does not stop the save: the user is told the
                            // declaration stays on this computer, the deleted result is recorded
                            // and the method returns normally. On success the audit is saved and
                            // the save sync runs again for the same GTD and context.
                            var isRecoveryFailed = false;
                            try
                            {
                                await cloudService.RecoverDeclaration(gtd.ID);
                            }
                            catch
                            {
                                var errorWindow = new Broker.DocSync.DeclarationSyncErrorWindow(
                                    "Ошибка при сохранении декларации",
                                    $"ДТ {gtd.ID} удалена и будет сохранена только на компьютере.")
                                {
                                    Owner = _ownerForModals
                                };
                                errorWindow.ShowDialog();
                                isRecoveryFailed = true;
                                auditBuilder2.SetDeletedResult();
                            }

                            if (isRecoveryFailed)
                                break;
                            auditBuilder2.SetRecoveredResult();
                            await auditBuilder2.SaveWrapped((x) => declarationAuditService.SaveEntry(x));
                            await SyncOverSave(gtd, context);
                            break;
                        }
                        // Uploads with PriorityChange; an OwnerConflictException becomes a message
                        // that the declaration was saved only locally, and any other exception
                        // reaches the outer catch. The owner BIN is set only for OnyLocalChanged
                        // and only after the upload succeeds.
                        case DeclarationSyncState.BothLocalAndRemoteZero:
                        case DeclarationSyncState.OnyLocalChanged:
                        {
                            try
                            {
                                await cloudService.SaveDeclaration(gtd, DeclarationSaveAction.PriorityChange);

                                if (declarationSyncState == DeclarationSyncState.OnyLocalChanged)
                                    await gtd.SetOwnerBIN(AppData.ActiveKey.Profile.BIN);
                            }
                            catch (OwnerConflictException)
                            {
                                var syncFailedWindow = new Broker.DocSync.DeclarationSyncErrorWindow(
                                    "Ошибка при сохранении декларации",
                                    "ДТ сохранена только локально. Система автоматически диагностирует неудачную синхронизацию. ")
                                {
                                    Owner = _ownerForModals
                                };
                                syncFailedWindow.ShowDialog();
                            }
                            break;
                        }
                        // Here RemotelyChangedNoConflict is resolved as a conflict too, with the
                        // caller's context. A network failure on the following upload is ignored
                        // so the audit entries and the dialog still follow, while other upload
                        // errors are rethrown. The dialog only informs the user; its result is not
                        // read.
                        case DeclarationSyncState.BothChangedCanBeResolved:
                        case DeclarationSyncState.RemotelyChangedNoConflict:
                        {
                            var conflictResolveResult = await gtd.ResolveSyncConflict(context);

                            try
                            {
                                await cloudService.SaveDeclaration(gtd, DeclarationSaveAction.PriorityChange);
                            }
                            catch (Exception ex)
                            {
                                if (!(ex is ServiceUnavailableException || ex is InternetException ||
                                      ex is ServiceException || ex is TimeoutException))
                                    throw;
                            }

                            auditBuilder2.SetConflictResolvedResult(conflictResolveResult.LocalNumId);
                            await auditBuilder2.SaveWrapped((x) => declarationAuditService.SaveEntry(x));

                            var localConflictResultAuditBuilder = DeclarationAuditModelBuilder.ForConflictResult(DeclarationAuditSource.BrokerSave,
                                conflictResolveResult.LocalId, conflictResolveResult.CloudNumId);
                            localConflictResultAuditBuilder.SetResult(await dtSyncService.GetSyncHeader(conflictResolveResult.LocalId));
                            await localConflictResultAuditBuilder.SaveWrapped((x) => declarationAuditService.SaveEntry(x));

                            var conflictResolveDlg = new Broker.DocSync.DeclarationSaveConflictWindow(
                                conflictResolveResult.LocalNumId, conflictResolveResult.CloudNumId)
                            {
                                Owner = _ownerForModals
                            };
                            conflictResolveDlg.ShowDialog();
                            break;
                        }
                        default:
                            throw new UnexpectedDeclarationSyncStateException(declarationSyncState);
                    }
                }
                catch (Exception ex)
                {
                    auditBuilder2.SetExceptionResult(ex);
                    throw;
                }
                finally
                {
                    if (!auditBuilder2.IsSaved())
                    {
                        if (!auditBuilder2.HasResult())
                            auditBuilder2.SetResult(await dtSyncService.GetSyncHeader(gtd.ID));

                        await auditBuilder2.SaveWrapped((x) => declarationAuditService.SaveEntry(x));
                    }
                }
            }
        }

        /// <summary>
        /// Syncs after a save action. The action sets both the audit source, through
        /// DeclarationSaveActionToSource, and the action sent with each upload. The GTD is marked
        /// as changed only locally before the header refresh, and refresh failures are handled as
        /// in SyncOverSave.
        /// </summary>
        public async Task SyncOverAction(GTD gtd, DeclarationSyncContext context, DeclarationSaveAction saveAction)
        {
            if (!AppData.IsAuthorized)
                throw new InvalidOperationException("Пользователь не авторизован");

            using (var scope = Bootstrap.Container.CreateScope())
            {
                var dtSyncService = scope.Resolve<IDeclarationHeaderSyncService>();
                var cloudService = scope.Resolve<ICloudService>();
                var declarationAuditService = scope.Resolve<IDeclarationAuditService>();
                var auditSource = declarationAuditService.DeclarationSaveActionToSource(saveAction);
                await gtd.SetIsLocalChangedOnlyAsync(true);

                try
                {
                    await dtSyncService.SyncHeader(gtd.ID);
                }
                catch (Exception ex)
                {
                    if (ex is ServiceUnavailableException || ex is InternetException || ex is ServiceException ||
                        ex is TimeoutException)
                    {
                        var syncHeader = await dtSyncService.GetSyncHeader(gtd.ID);
                        var auditBuilder = DeclarationAuditModelBuilder.ForSource(auditSource, syncHeader);
                        if (ex is InternetException)
                            auditBuilder.SetCloudOnlyResult();
                        else
                            auditBuilder.SetServerErrorResult();

                        await auditBuilder.SaveWrapped((x) => declarationAuditService.SaveEntry(x));
                    }

                    throw;
                }

                var syncHeader2 = await dtSyncService.GetSyncHeader(gtd.ID);
                var declarationSyncState = syncHeader2.ToDeclarationSyncState();
                var auditBuilder2 = DeclarationAuditModelBuilder.ForSource(auditSource,
                    await dtSyncService.GetSyncHeader(gtd.ID));
                try
                {
                    switch (declarationSyncState)
                    {
                        case DeclarationSyncState.UpToDate:
                        {
                            auditBuilder2.SetUpToDateResult();
                            break;
                        }
                        // A failed recovery stops the action: the deleted result is recorded and
                        // an AggregateException carrying the user message and the original error
                        // is thrown, which the outer catch records and rethrows. On success the
                        // audit is saved and the action sync reruns.
                        case DeclarationSyncState.RemotelyDeleted:
                        {
                            try
                            {
                                await cloudService.RecoverDeclaration(gtd.ID);
                            }
                            catch (Exception ex)
                            {
                                auditBuilder2.SetDeletedResult();
                                throw new AggregateException($"ДТ {gtd.ID} удалена и будет сохранена только на компьютере.", ex);
                            }

                            auditBuilder2.SetRecoveredResult();
                            await auditBuilder2.SaveWrapped((x) => declarationAuditService.SaveEntry(x));
                            await SyncOverAction(gtd, context, saveAction);
                            break;
                        }
                        // Upload errors of any kind, OwnerConflictException included, reach the
                        // outer catch; the owner BIN is set only for OnyLocalChanged after a
                        // successful upload.
                        case DeclarationSyncState.BothLocalAndRemoteZero:
                        case DeclarationSyncState.OnyLocalChanged:
                        {
                            await cloudService.SaveDeclaration(gtd, saveAction);

                            if (declarationSyncState != DeclarationSyncState.OnyLocalChanged)
                                break;

                            await gtd.SetOwnerBIN(AppData.ActiveKey.Profile.BIN);
                            break;
                        }
                        // Both states are resolved with the caller's context, uploaded with the
                        // given action and stamped with the active profile BIN; any upload failure
                        // ends the pass before the audit entries and the dialog.
                        case DeclarationSyncState.BothChangedCanBeResolved:
                        case DeclarationSyncState.RemotelyChangedNoConflict:
                        {
                            var conflictResolveResult = await gtd.ResolveSyncConflict(context);
                            await cloudService.SaveDeclaration(gtd, saveAction);
                            await gtd.SetOwnerBIN(AppData.ActiveKey.Profile.BIN);

                            auditBuilder2.SetConflictResolvedResult(conflictResolveResult.LocalNumId);
                            await auditBuilder2.SaveWrapped((x) => declarationAuditService.SaveEntry(x));

                            var localConflictResultAuditBuilder = DeclarationAuditModelBuilder.ForConflictResult(auditSource,
                                conflictResolveResult.LocalId, conflictResolveResult.CloudNumId);
                            localConflictResultAuditBuilder.SetResult(await dtSyncService.GetSyncHeader(conflictResolveResult.LocalId));
                            await localConflictResultAuditBuilder.SaveWrapped((x) => declarationAuditService.SaveEntry(x));

                            var conflictResolveDlg = new Broker.DocSync.DeclarationSaveConflictWindow(
                                conflictResolveResult.LocalNumId, conflictResolveResult.CloudNumId)
                            {
                                Owner = _ownerForModals
                            };
                            conflictResolveDlg.ShowDialog();
                            break;
                        }
                        default:
                            throw new UnexpectedDeclarationSyncStateException(declarationSyncState);
                    }
                }
                catch (Exception ex)
                {
                    auditBuilder2.SetExceptionResult(ex);
                    throw;
                }
                finally
                {
                    if (!auditBuilder2.IsSaved())
                    {
                        if (!auditBuilder2.HasResult())
                            auditBuilder2.SetResult(await dtSyncService.GetSyncHeader(gtd.ID));

                        await auditBuilder2.SaveWrapped((x) => declarationAuditService.SaveEntry(x));
                    }
                }
            }
        }

        /// <summary>
        /// Maps an exception from the Sync methods to a result state, tested in this order:
        /// InternetException gives CloudOnly, the other three network exceptions give CloudError,
        /// an unexpected state gives ServerError, and anything else gives Unknown, including the
        /// AggregateException from SyncOverAction and OwnerConflictException. For example a
        /// TimeoutException from a header refresh yields CloudError.
        /// </summary>
        public DeclarationSyncResultState EvaluateSyncResult(Exception ex)
        {
            if (ex is InternetException)
                return DeclarationSyncResultState.CloudOnly;
            if (ex is ServiceUnavailableException || ex is ServiceException || ex is TimeoutException)
                return DeclarationSyncResultState.CloudError;
            if (ex is UnexpectedDeclarationSyncStateException)
                return DeclarationSyncResultState.ServerError;
            return DeclarationSyncResultState.Unknown;
        }

        /// <summary>
        /// Stores the DTS, KDT and PGC documents that came with a downloaded declaration, looked up
        /// by its GTD id. For each kind the local record is read first; if the cloud sent none the
        /// local one is deleted, and if the cloud sent one with a different id the local one is
        /// deleted before the cloud copy is saved on a pool thread. For example a local KDT with id
        /// A and a cloud KDT with id B give a delete of A and a save of B; with matching ids only
        /// the save runs.
        /// </summary>
        private async Task SaveRelationDocumentsToLocal(GTDInfo gtdInfo)
        {
            var dtsLocalInfo = await DTS.GetDTSLocalInfo(gtdInfo.GTD.ID);
            var kdtLocalInfo = await KDTKTS.GetKDTLocalInfo(gtdInfo.GTD.ID);
            var pgcLocalInfo = await PGC.GetPGCLocalInfo(gtdInfo.GTD.ID);

            // DTS1 takes precedence: when both are present only DTS1 is compared and saved, and
            // DTS2 is ignored.
            if (gtdInfo.DTS1 == null && gtdInfo.DTS2 == null)
            {
                // Deletes run on the calling thread, while saves are moved to the thread pool.
                if (dtsLocalInfo.Exists)
                    DTS.DeleteDTSFromDB(dtsLocalInfo.Id);
            }
            else if (gtdInfo.DTS1 != null)
            {
                if (dtsLocalInfo.Exists && dtsLocalInfo.Id != gtdInfo.DTS1.ID)
                    DTS.DeleteDTSFromDB(dtsLocalInfo.Id);

                await Task.Run(() => { gtdInfo.DTS1.Save(); });
            }
            else if (gtdInfo.DTS2 != null)
            {
                if (dtsLocalInfo.Exists && dtsLocalInfo.Id != gtdInfo.DTS2.ID)
                    DTS.DeleteDTSFromDB(dtsLocalInfo.Id);

                await Task.Run(() => { gtdInfo.DTS2.Save(); });
            }

            if (gtdInfo.KDT == null)
            {
                if (kdtLocalInfo.Exists)
                    BrokerDataClasses.KDT.KDT.DeleteKDTFromDB(kdtLocalInfo.Id);
            }
            else
            {
                if (kdtLocalInfo.Exists && kdtLocalInfo.Id != gtdInfo.KDT.ID)
                    BrokerDataClasses.KDT.KDT.DeleteKDTFromDB(kdtLocalInfo.Id);

                await Task.Run(() => { gtdInfo.KDT.Save(); });
            }

            if (gtdInfo.PGC == null)
            {
                if (pgcLocalInfo.Exists)
                    BrokerDataClasses.PaymentGuaranteeCalculation.PGC.DeletePGCFromDB(pgcLocalInfo.Id);
            }
            else
            {
                if (pgcLocalInfo.Exists && pgcLocalInfo.Id != gtdInfo.PGC.ID)
                    BrokerDataClasses.PaymentGuaranteeCalculation.PGC.DeletePGCFromDB(pgcLocalInfo.Id);

                await Task.Run(() => { gtdInfo.PGC.Save(); });
            }
        }
    }
}
