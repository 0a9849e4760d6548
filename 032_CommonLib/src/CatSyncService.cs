/*
 * Keeps this process's catalogs up to date and shares sync state with other processes over a pipe.
 * Maintain runs a foreground update through local instance data, retention, download and image
 * synchronization. It reports progress through SyncStepChanged and pipe messages, and raises
 * SyncCompleted with a failure type when a step fails. A two-hour timer runs a background image
 * sync on the UI thread when neither this process nor a peer is updating; a sync that changes
 * catalogs is recorded in the history, shown as a toast and broadcast. Incoming pipe messages from
 * peers feed the same events, history and toasts. Initialize must be called before pipe traffic is
 * received, and Destroy detaches the handlers and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Diagnostics;
using BrokerDataClasses.Service;
using CommonLib.Notifications;
using Cat.Desktop.SDK.Services;
using Cat.Sync.SDK;
using Cat.Sync.Http;
using Cat.Desktop.PipeCommunication;
using Cat.Desktop.SDK;
using Core;
using System.Linq.Expressions;
using System.ComponentModel.Design;
using Cat.Sync.SQLite.SDK;
using Cat.Sync.SQLite.SDK.Models;
using ToastNotifications.Messages;
using ToastNotifications.Core;
using CommonLib.CatSyncStatus;
using System.Threading;
using System.Net.Http;
using System.Net.WebSockets;
using STS.Info;
using BrokerDataClasses;
using Logger = BrokerDataClasses.Service.GTDService.Logger;


namespace CommonLib
{
	/// <summary>
	/// A class to support synchronizing of catalogs for a current session and External(For example for mta)
	/// </summary>
	public class CatSyncService : ICatSyncService
    {
        /// <summary>
        /// One dictionary per completed sync that changed catalogs, mapping catalog name to its
        /// history descriptions. Entries are added by pipe success messages and by the background
        /// timer, and read by GetSyncHistory, so every access goes through _syncHistoryLock.
        /// </summary>
        private readonly List<Dictionary<string, List<string>>> _syncHistory = new List<Dictionary<string, List<string>>>();
        private readonly object _syncHistoryLock = new object();
        /// <summary>
        /// Background sync timer; it stays null until StartBackgroundSyncTimer runs and is reset to
        /// null by Destroy.
        /// </summary>
        private Timer _syncTimer;
        /// <summary>
        /// Upper bound on TrySetImage calls made by SetImage before it gives up without reporting
        /// anything.
        /// </summary>
        private const int SetImageAttempts = 3;
		#region Events
		/// <summary>
		/// Raised with a percentage and a step text, both for local Maintain steps and for progress
		/// reported by a peer with the same struct version.
		/// </summary>
		public event EventHandler<SyncStepChangedEventArgs> SyncStepChanged;
        /// <summary>
        /// Carries a null failure type for a successful background sync reported by a peer, or the
        /// failure type when a Maintain step fails.
        /// </summary>
        public event EventHandler<SyncCompletedEventArgs> SyncCompleted;
        public event EventHandler<EventArgs> PipeDisconnected;
        #endregion
        #region Constructors
        /// <summary>
        /// ExecutionAndPublication lets only one thread run the factory, so every caller of Ref
        /// shares a single instance.
        /// </summary>
        private static readonly Lazy<CatSyncService> _lazyInstance = new Lazy<CatSyncService>(
                    () => new CatSyncService(), LazyThreadSafetyMode.ExecutionAndPublication);

        public static ICatSyncService Ref()
        {
            return _lazyInstance.Value;
        }
        #endregion
        #region Methods
        public void Initialize()
        {
            // Registers the pipe callbacks. Destroy passes the same two delegates to Stop so that
            // they can be unregistered.
            PipeCommunicationService.Initialize(OnPipeMessageReceived, OnPipeDisconnected);
        }

        #region Events
        private void OnSyncStepChanged(int progress, string step, bool needPipeSend = false)
        {
            SyncStepChanged?.Invoke(this, new SyncStepChangedEventArgs(progress, step));
        }

        /// <summary>
        /// Raises when instance syncronization done
        /// </summary>
        private void OnSyncCompleted(UpdateFailureType? type = null)
        {
            SyncCompleted?.Invoke(this, new SyncCompletedEventArgs(type));
        }

        /// <summary>
        /// Forwards loss of the pipe connection to subscribers of PipeDisconnected.
        /// </summary>
        private void OnPipeDisconnected()
        {
            PipeDisconnected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles messages from peer processes. A status request is answered right away on any
        /// thread; every other message is only handled on the UI thread while the main window is
        /// not the login window.
        /// </summary>
        private async void OnPipeMessageReceived(MessageWrapper wrapper)
        {
           
            // Answered before the Application and dispatcher checks, so a peer gets a reply even
            // while this process shows the login window or has no WPF application.
            if (wrapper?.Message is IsCatalogsUpdating.Request inProcessrRequest)
            {
                // InProcess is true only when the struct versions match and this process is
                // updating; InProcessDifferentStructVersion is true when they differ and it is
                // updating. With a local version of 5 and updating: a request for 5 gets (true,
                // false), and a request for 4 gets (false, true).
                await PipeCommunicationService.Send(new MessageWrapper()
                {
                    IsResponse = true,
                    CorrelationId = wrapper.CorrelationId,
                    Message = new IsCatalogsUpdating.Response(inProcessrRequest.StructVersion == AppData.GetSqliteDbStructVersion() ? AppData.IsCatalogsUpdating : false,
                    inProcessrRequest.StructVersion != AppData.GetSqliteDbStructVersion() &&AppData.IsCatalogsUpdating ,null)
                });
                return;
            }

            if(Application.Current == null)
            {
                return;
            }

            // When called from a pipe thread, the handler re-enters itself on the dispatcher, so
            // the branches below run only on the UI thread.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                await Application.Current.Dispatcher.InvokeAsync(() => OnPipeMessageReceived(wrapper));
                return;
            }

            if (Application.Current.MainWindow is NewLogin.MainLoginWindowView)
            {
                return; //либо вход, либо обновление справочников
            }

            var message = wrapper?.Message;
            
            if (message is BackgroundSynchronizationSucceed successMessage)
            {
                // Compared against the struct version of the image in use, not the SQLite database
                // version checked by the other two branches.
                if (AppData.CatalogsImageStructVersion != successMessage.StructVersion)
                {
                    return;
                }
                    lock (_syncHistoryLock)
                    {
                        // Stores the peer's catalog histories as name to descriptions, in the same
                        // shape as the records that Sync adds.
                        _syncHistory.Add(successMessage.CatalogsInfo.ToDictionary(k => k.Name,
                                               v => v.History.ConvertAll(x => x.Description)));
                    }
                    var infos = successMessage.CatalogsInfo;
                    // needPipeSend is false so the success is not sent back over the pipe.
                    ShowNotification(null, false, infos);
                // Raised with no failure type, which marks a successful sync.
                OnSyncCompleted();
            }
            else if (message is CatalogsUpdatingProgress progressMessage)
            {
                if (progressMessage.StructVersion != AppData.GetSqliteDbStructVersion())
                {
                    return;
                }
                OnSyncStepChanged(
                  progressMessage.PercentCompleted, progressMessage.ProgressMessage);
            }
            else if (message is CatalogsUpdateFailed failedMessage)
            {
                if (failedMessage.StructVersion != AppData.GetSqliteDbStructVersion())
                {
                    return;
                }
                // A peer's failure only ends the local sync state while this process has the
                // updating flag set.
                if (AppData.IsCatalogsUpdating)
                {
                    OnSyncCompleted(failedMessage.FailureType);
                }
            }
        }
        #endregion

        /// <summary>
        /// Call this before shutdown. It unregisters the pipe callbacks given to Initialize and
        /// disposes the timer, so no more background syncs start.
        /// </summary>
        public void Destroy()
        {
            PipeCommunicationService.Stop(OnPipeMessageReceived, OnPipeDisconnected);
            _syncTimer?.Dispose();
            _syncTimer = null;
        }

        public void ClearSyncHistory()
        {
            lock (_syncHistoryLock)
            {
                _syncHistory.Clear();
            }
        }
        /// <summary>
        /// Asks a peer whether it is updating catalogs, sending the local SQLite struct version so
        /// the peer can tell matching versions from different ones.
        /// </summary>
        public async Task<(bool InProcess, bool InProcessDifferentStructVersion)> IsExternalSyncRunning()
        {
            var resp = await PipeCommunicationService.SendAndWaitForResponse<IsCatalogsUpdating.Response>(new IsCatalogsUpdating.Request(AppData.GetSqliteDbStructVersion()));
            // A null response, for example when no peer answers, counts as neither flag set.
            return (resp?.InProcess ?? false, resp?.InProcessDifferentStructVersion??false);
        }

        public void StartBackgroundSyncTimer()
        {
            // The first sync fires two hours after this call and then every two hours after that.
            _syncTimer = new Timer(Sync, null, TimeSpan.FromHours(2), TimeSpan.FromHours(2));
        }

        /// <summary>
        /// Timer callback. It runs on a thread pool thread, so it first moves itself onto the
        /// dispatcher, and the sync steps below then run on the UI thread.
        /// </summary>
        private async void Sync(object state)
        {
            if(Application.Current == null)
            {
                return;
            }

            if (!Application.Current.Dispatcher.CheckAccess())
            {
                await Application.Current.Dispatcher.InvokeAsync(() => Sync(state));
                return;
            }

            // Skips this tick while a foreground or earlier background sync in this process still
            // holds the flag.
            if (AppData.IsCatalogsUpdating)
                return;

            try
            {
                // Also skips the tick when a peer with the same struct version is updating. The
                // finally block still clears the flag, which was false on entry.
                var (inProcess, _) = await IsExternalSyncRunning();

                if (inProcess)
                    return;

                // Set before the long synchronization so that Maintain-side checks and peer
                // queries see this process as busy until the finally block.
                AppData.IsCatalogsUpdating = true;
                // Synchronizes the current image file in place, using the catalogs folder and the
                // build type as "dev" or "prod".
                var result = await CatalogsContainer.SynchronizeImage(AppData.CatalogsImageFullPath, FileUtils.GetCatalogsPath(),
                    AppData.BuildType == BuildType.Dev ? "dev" : "prod", ex => Logger.GetLogger().LogException(ex), msg => Logger.GetLogger().LogText(msg));
                
                // Only a sync that changed something is recorded and announced; an unchanged
                // result leaves the history as it was.
                if (result.HasUpdated)
                {
                    var descriptions =  result.CatalogsInfo.ToDictionary(k => k.Name,
                                               v => v.History.ConvertAll(x => x.Description));
                    lock (_syncHistoryLock)
                    {

                        _syncHistory.Add(descriptions);
                    }
                    // needPipeSend is true so peers receive BackgroundSynchronizationSucceed and
                    // can record the same history.
                    ShowNotification(null, true, result.CatalogsInfo);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, because an async void timer callback has no
                // caller to receive them.
                Logger.GetLogger().LogException(ex);
            }
            finally
            { 
                AppData.IsCatalogsUpdating = false;
            }
        }

        /// <summary>
        /// Get history of latest syncronizations
        /// </summary>
        /// <returns>Key - name of catalog, value - list of description</returns>
        public Dictionary<string, List<string>> GetSyncHistory()
        {
            // Merges every recorded sync into one dictionary and appends descriptions per catalog
            // in the order they were recorded. For example, records {A:[x]} and {A:[y], B:[z]}
            // give {A:[x, y], B:[z]}. It returns null, not an empty dictionary, when nothing has
            // been recorded.
            lock (_syncHistoryLock)
            {
                if (_syncHistory.Count == 0)
                    return null;

                var result = new Dictionary<string, List<string>>();

                foreach (var historyItem in _syncHistory)
                {
                    foreach (var historyCatalog in historyItem)
                    {
                        if (!result.ContainsKey(historyCatalog.Key))
                            result[historyCatalog.Key] = new List<string>();

                        result[historyCatalog.Key].AddRange(historyCatalog.Value);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Returns fixed example content with two catalogs, the first with one description and the
        /// second with three, in the same shape as GetSyncHistory.
        /// </summary>
        public Dictionary<string, List<string>> GetSyncHistorySample()
        {
            return new Dictionary<string, List<string>>()
                {
                    { "Нетарифное регулирование", new List<string>()
                        {
                            "Приказом Министра промышленности и строительства РК от 4 декабря 2024 года № 410 введен запрет на вывоз с территории РК сроком на шесть месяцев отдельных видов лесоматериалов. Документ вступил в силу 12 декабря 2024 года."
                        }
                    },
                    { "Тарифное регулирование", new List<string>()
                        {
                            "Решением Совета ЕЭК от 24 сентября 2024 года № 105 установлена ставка ввозной таможенной пошлины ЕТТ ЕАЭС в отношении отдельных видов двигателей внутреннего сгорания. Документ вступает в силу 23 декабря 2024 года.",
                            "Решением Коллегии ЕЭК от 19 ноября 2024 года № 128 продлено по 18 ноября 2029 года включительно действие антидемпинговой пошлины в отношении литых алюминиевых колесных дисков, происходящих из КНР. Документ вступает в силу 22 декабря 2024 года.",
                            "Решением Коллегии ЕЭК от 19 ноября 2024 года № 127 продлено по 1 сентября 2025 года включительно действие антидемпинговой пошлины в отношении оцинкованного проката, происходящего из КНР. Документ вступает в силу 5 января 2025 года."
                        }
                    }
                };
        }

        /// <summary>
        /// After a toast is clicked or closed, shows the sync status area of the active window when
        /// that window implements ICatSyncStatusWindow.
        /// </summary>
        private void ShowSyncStatusInActiveWindow(CatSyncNotification notification)
        {
            // Does nothing when the notification is already closing.
            if(notification?.IsClosing == true)
            {
                return;
            }
            var window = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
            // When the toast host window is the active one, its owner is the window that should
            // show the status.
            if(window is NotificationsWindow notifWindow)
            {
                window = notifWindow.Owner;
            }

            if (window is ICatSyncStatusWindow catWindow)
            {
                Application.Current.Dispatcher.Invoke(() => catWindow?.SyncStatusHost.ShowSyncStatus());
            }
        }

        /// <summary>
        /// Builds a toast whose title and text depend on the failure type; a null type means
        /// catalogs were updated and a restart is needed. With needPipeSend set, it also broadcasts
        /// the success to peers with the given catalog list.
        /// </summary>
        public async void ShowNotification(UpdateFailureType? type = null, bool needPipeSend = false, List<SQLiteBatchResponse.CatalogModel> description = null)
        {
            var options = new MessageOptions
            {
                FreezeOnMouseEnter = true,
                UnfreezeOnMouseLeave = true,
                NotificationClickAction = n =>
                {
                    // Clicking opens CatSyncWindow as a modal dialog over the toast's owner. After
                    // that window closes, a success toast also shows the status area, and the
                    // toast is then closed.
                    var notiff = (n as CatSyncNotification);
                    new CatSyncWindow(notiff.FailureType)
                    {
                        Owner = notiff?.GetOwner(),
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    }.ShowDialog();
      
                    if(!notiff.FailureType.HasValue)
                    {
                        ShowSyncStatusInActiveWindow(notiff);
                    }

                    n.Close();
                },
                ShowCloseButton = true,
                CloseClickAction = n => 
                {
                    // Closing the toast by its button follows the same path without opening the
                    // dialog.
                    var notif = (n as CatSyncNotification);
                    if (!notif.FailureType.HasValue)
                    {
                        ShowSyncStatusInActiveWindow(notif);
                    }

                    n.Close();
                }
            };

            string title = "";

            // Failure types with no branch here, such as WrongHash, DownloadFailed and NotFound,
            // keep an empty title and text.
            if (type == null)
                title = "Синхронизация справочников";
            else if(type == UpdateFailureType.Incompatible)
                title = "Синхронизация невозможна";
            else if (type == UpdateFailureType.NoInternet)
                title = "Отсутствует интернет";
            else if (type == UpdateFailureType.NotEnoughSpace)
                title = "Недостаточно места";
            else if (type == UpdateFailureType.Unknown)
                title = "Ошибка синхронизации";

            string text = "";

            if (type == null)
                text = "Справочники были обновлены. Пожалуйста, перезапустите программу, чтобы изменения вступили в силу.";
            else if (type == UpdateFailureType.Incompatible)
                text = "Актуальные справочники недоступны, обновите версию программы";
            else if (type == UpdateFailureType.NoInternet)
                text = "Проверьте ваше интернет-соединение, чтобы обновить справочники";
            else if (type == UpdateFailureType.NotEnoughSpace)
                text = "Загрузка актуальных справочников невозможна, освободите место на диске";
            else if (type == UpdateFailureType.Unknown)
                text = "При синхронизации справочников произошла непредвиденная ошибка";

            var notification = new CatSyncNotification(text, title, type, options);
            NotificationService.Ref().ShowNotification(notification);

            // The broadcast uses the struct version of the image in use and an empty list when no
            // catalog models were given.
            if (needPipeSend)
                await PipeCommunicationService.Send(new MessageWrapper()
                {
                    Message = new BackgroundSynchronizationSucceed(AppData.CatalogsImageStructVersion, description ?? new List<SQLiteBatchResponse.CatalogModel>())
                });
        }

        /// <summary>
        /// Raises the step event locally and then sends the same step to peers. Because the method
        /// is async void, callers go on before the send completes.
        /// </summary>
        private async void SetMaintainStep(int progress, string step, int structVersion)
        {
            OnSyncStepChanged(progress, step);
            await PipeCommunicationService.Send(new CatalogsUpdatingProgress(progress, step, structVersion));
        }

        /// <summary>
        /// Ends the sync locally with the failure type, tells peers, and returns the type so
        /// Maintain can return it directly.
        /// </summary>
        private async Task<UpdateFailureType> SetMaintainFailed(int structVersion, UpdateFailureType type)
        {
            OnSyncCompleted(type);
            await PipeCommunicationService.Send(new CatalogsUpdateFailed(type, structVersion));
            return type;
        }

        /// <summary>
        /// Вызывается, когда мы взяли справочники либо с локального пути, либо сделали загрузку, пытаемся применить
        /// </summary>
        private static bool TryUseImage(CatalogImageInfo image)
        {
            // The path is set first and then read back. When the stored path differs from the
            // image name ignoring case, the struct version is left unchanged and false is
            // returned.
            AppData.CatalogsImageFullPath = image.FullName;

            if (!string.Equals(AppData.CatalogsImageFullPath, image.FullName, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            AppData.CatalogsImageStructVersion = image.StructVersion;
            return true;
        }
      
        ///<summary>
        /// Может быть получен как фотото из экземпляра, из локального пути, после скачивания, так и после синхронизации
        /// Синхронизация может быть сделана: 1) со скаченного 2) с одной из имеющихся в папке
        ///</summary>
        public async Task<UpdateFailureType?> Maintain(bool skipRetentionPolicy)
        {
            // All progress and failure messages are tagged with this version, so peers on a
            // different database structure ignore them.
            var structVer = AppData.GetSqliteDbStructVersion();

            var sqliteSync = new SQLiteSynchronizerOptions { ServerBaseUri = Urls.CatApiUrl };
            sqliteSync.Infrastructure = new SynchronizerOptions.InfrastructureOptions
            {
                ExceptionLogger = ex => Logger.GetLogger().LogException(ex),
                MessageLogger = msg => Logger.GetLogger().LogText(msg),
            };

            // The static options are set before the service is built.
            CatalogsService.SqliteSyncOptions = sqliteSync;

            // The version callbacks read and write "SqliteDbStructVer" in DbProperties; an empty
            // value reads as null. The service is disposed when Maintain returns.
            using var service = new CatalogsService(FileUtils.GetCatalogsPath(),
                    AppData.BuildType == BuildType.Dev ? "dev" : "prod",
                    () =>
                    {
                        var verString = BrokerDataClasses.DbProperties.GetValue("SqliteDbStructVer");
                        return !string.IsNullOrEmpty(verString) ? int.Parse(verString) : default(int?);
                    },
                    ver => { BrokerDataClasses.DbProperties.SetValue("SqliteDbStructVer", ver.ToString()); },
                    ex =>
                    {
                        Logger.GetLogger().LogException(ex);
                    },
                    (msg) => {
                        Logger.GetLogger().LogText(msg);
                    });

            SetMaintainStep(0, "Поиск локальных данных...", structVer);

            // Looks for catalogs shipped in the folder of the running executable.
            var tmpResult = await service.HandleCatalogsFromInstance(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName));

            // Only SomeError stops the update, and it is reported as WrongHash. Any other
            // incomplete state continues to the steps below.
            if (tmpResult.State != HandleCatalogsFromInstanceResult.ResultState.Complete)
            {
                UpdateFailureType? failType = null;
                if (tmpResult.State == HandleCatalogsFromInstanceResult.ResultState.SomeError)
                {
                    failType = UpdateFailureType.WrongHash;
                }
                if (failType != null)
                {
                    return await SetMaintainFailed(structVer, failType.Value);
                }
            }

            // The retention step, at 20%, is skipped entirely when the caller asks for it.
            if (!skipRetentionPolicy)
            {
                SetMaintainStep(20, "Анализ справочников...", structVer);
                service.ExecuteRetentionPolicy();
            }

            SetMaintainStep(40, "Проверка актуальности...", structVer);
            var img = service.GetImageToUse();

            // When no usable local image exists, one is downloaded. A completed download becomes
            // the image; SomeError, WrongHash and NotFound end the update as DownloadFailed,
            // WrongHash and NotFound.
            if (img == null)
            {
                SetMaintainStep(60, "Загрузка актуальных данных...", structVer);
                var downResult = await service.DownloadImage();
                if (downResult.State == CatalogsDownloadImageResult.ResultState.Complete)
                {
                    img = downResult.Image;
                }
                else
                {
                    UpdateFailureType? failType = null;
                    switch (downResult.State)
                    {
                        case CatalogsDownloadImageResult.ResultState.SomeError:
                            failType = UpdateFailureType.DownloadFailed;
                            break;
                        case CatalogsDownloadImageResult.ResultState.WrongHash:
                            failType = UpdateFailureType.WrongHash;
                            break;
                        case CatalogsDownloadImageResult.ResultState.NotFound:
                            failType = UpdateFailureType.NotFound;
                            break;
                    }

                    return await SetMaintainFailed(structVer, failType.Value);
                }
            }

            // When the chosen image cannot be made current, SetImage retries with whatever image
            // the service then selects, and the update is reported as Unknown.
            if (!TryUseImage(img))
            {
                SetImage();
                return await SetMaintainFailed(structVer, UpdateFailureType.Unknown);
            }

            SetMaintainStep(80, "Синхронизация справочников...", structVer);
            var syncResult = await service.SynchronizeImage(img);

            // A completed sync may return a different image, which is made current. Failure states
            // that are not mapped below leave failType null and fall through to the success path.
            if (syncResult.State == CatalogsSynchronizationImageResult.ResultState.Complete)
            {
                TryUseImage(syncResult.Image);
            }
            else
            {
                UpdateFailureType? failType = null;

                if (syncResult.State == CatalogsSynchronizationImageResult.ResultState.SomeError)
                {
                    failType = UpdateFailureType.Unknown;
                }
                else if (syncResult.State == CatalogsSynchronizationImageResult.ResultState.Incompatible)
                {
                    failType = UpdateFailureType.Incompatible;
                }
                else if (syncResult.State == CatalogsSynchronizationImageResult.ResultState.NotEnoughSpace)
                {
                    failType = UpdateFailureType.NotEnoughSpace;
                }
                else if (syncResult.State == CatalogsSynchronizationImageResult.ResultState.NoInternet)
                {
                    failType = UpdateFailureType.NoInternet;
                }

                if (failType != null)
                {
                    return await SetMaintainFailed(structVer, failType.Value);
                }
            }

            // The final step is tagged with the image's struct version rather than structVer. The
            // null return means success.
            SetMaintainStep(100, "Завершение...", img.StructVersion);
            await Task.Delay(100);
            return null;
        }

        /// <summary>
        /// Calls TrySetImage until it succeeds, at most SetImageAttempts times. If every attempt
        /// fails, the method returns without signalling it.
        /// </summary>
        public void SetImage()
        {
            for (int attempt = 0; attempt < SetImageAttempts; attempt++)
            {
                if (TrySetImage())
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Builds a service with the same options and version callbacks as Maintain, then applies
        /// the image the service would use.
        /// </summary>
        private bool TrySetImage()
        {
            var sqliteSync = new SQLiteSynchronizerOptions { ServerBaseUri = Urls.CatApiUrl};
            sqliteSync.Infrastructure = new SynchronizerOptions.InfrastructureOptions
            {
                ExceptionLogger = ex => Logger.GetLogger().LogException(ex),
                MessageLogger = msg => Logger.GetLogger().LogText(msg),
            };

            CatalogsService.SqliteSyncOptions = sqliteSync;

            using var service = new CatalogsService(FileUtils.GetCatalogsPath(),
                    AppData.BuildType == BuildType.Dev ? "dev" : "prod",
                    () =>
                    {
                        var verString = BrokerDataClasses.DbProperties.GetValue("SqliteDbStructVer");
                        return !string.IsNullOrEmpty(verString) ? int.Parse(verString) : default(int?);
                    },
                    ver => { BrokerDataClasses.DbProperties.SetValue("SqliteDbStructVer", ver.ToString()); },
                    ex =>
                    {
                        Logger.GetLogger().LogException(ex);
                    },
                    (msg) => {
                        Logger.GetLogger().LogText(msg);
                    });

            var img = service.GetImageToUse();
            // Having no image counts as success, so only a failed TryUseImage leads SetImage to
            // try again.
            return img == null || TryUseImage(img);
        }
        #endregion
    }
}
