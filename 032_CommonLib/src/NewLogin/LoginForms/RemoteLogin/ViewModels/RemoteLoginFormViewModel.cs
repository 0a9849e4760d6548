/*
 * View model behind the remote sign-in form: it picks a saved remote user and a workplace licence,
 * checks a four-character PIN, and runs the sign-in that refreshes tokens, sets the active licence
 * and settings profile, and synchronizes catalogs. User and workplace lists live in the login
 * context service, and weak property-change subscriptions keep the selections in step when those
 * lists are reloaded. Portal sign-in and sign-up open a web view through a callback, fetch the
 * profile, ask for a new PIN in a modal dialog, then store the user and preselect them. A
 * successful sign-in ends by calling the completion callback with the catalog update outcome.
 */
using BrokerDataClasses;
using BrokerDataClasses.AiDos;
using BrokerDataClasses.AiDos.Models;
using static BrokerDataClasses.Bootstrap;
using BrokerDataClasses.DeclarationSyncAudit;
using BrokerDataClasses.Personalization;
using BrokerDataClasses.Personalization.Models;
using BrokerDataClasses.Service;
using Cat.Desktop.SDK.Helpers;
using Cat.Desktop.SDK.Services;
using CommonLib.NewLogin.Components;
using CommonLib.NewLogin.Enums;
using CommonLib.NewLogin.Helpers;
using CommonLib.Properties;
using CommonLib.Services;
using Duende.IdentityModel.OidcClient;
using Duende.IdentityModel.OidcClient.Results;
using Sector.Account;
using STS.Info;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CommonLib.NewLogin.LoginForms.RemoteLogin.ViewModels
{
    public class RemoteLoginFormViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Display name of the placeholder entry in the remote user list. Selecting it shows the
        /// notification component and blocks sign-in, and users carrying it do not count when
        /// choosing the start screen.
        /// </summary>
        internal const string NotInListItemName = "Не нашли себя в списке?";
        private readonly IWebManager _webManager;
        private readonly ILoginContextService _loginContextService;
        private readonly IProgramRunnableChecker _programRunnableCheker;
        private readonly IRemoteUserService _remoteUserService;
        private readonly IDeclarationAuditService _declarationAuditService;
        private readonly IAiDosClient _aiDosClient;
        private readonly IShadowOrganizationService _shadowOrganizationService;
        private bool _showOnboarding;
        /// <summary>
        /// Pending wait for another process's catalog sync. It exists only while WaitForOtherApp
        /// runs. The pipe-disconnect, step-changed and sync-completed handlers complete it, and
        /// whichever comes first decides the result.
        /// </summary>
        private TaskCompletionSource<bool> _catalogsSynchronizationTcs;
        /// <summary>
        /// Set by OnSyncCompleted and passed to the completion callback at the end of RemoteSignIn.
        /// It stays null if no completion event arrives.
        /// </summary>
        private UpdateFailureType? _updateFailureType;
        private readonly Action<LoginCompletionResult> _loginCompleteCallback;
        private readonly Action<WebViewCommandEnum> _webViewControlCallback;
        /// <summary>
        /// Portal login result and profile kept between PortalAuthAsync/FirstPortalAuthAsync and
        /// PinCodeSetCompleted, which reads them and then clears both.
        /// </summary>
        private LoginResult _loginResult;
        private UserProfileAttributes _profile;

        public RemoteLoginFormViewModel(
            ILoginContextService loginContextService,
            IProgramRunnableChecker programRunnableChecker,
            IRemoteUserService remoteUserService,
            IDeclarationAuditService declarationAuditService,
            Action<LoginCompletionResult> loginCompletionCallback,
            IAiDosClient aiDosClient,
            Action<WebViewCommandEnum> webViewControlCallback,
            IWebManager webManager,
            IShadowOrganizationService shadowOrganizationService)
        {
            _loginContextService = loginContextService;
            _programRunnableCheker = programRunnableChecker;
            _remoteUserService = remoteUserService;
            _loginCompleteCallback = loginCompletionCallback;
            _declarationAuditService = declarationAuditService;
            _aiDosClient = aiDosClient;
            _webManager = webManager;
            _webViewControlCallback = webViewControlCallback;
            _shadowOrganizationService = shadowOrganizationService;

            RemoteSignInCommand = new AsyncRelayCommand(RemoteSignIn);
            PortalSignUpCommand = new AsyncRelayCommand(PortalSignUpAsync);
            PortalSignInCommand = new AsyncRelayCommand(PortalSignInAsync);
            FirstPortalSignInCommand = new AsyncRelayCommand(FirstPortalSignInAsync);
            FirstPortalSignUpCommand = new AsyncRelayCommand(FirstPortalSignUpAsync);
            // The argument true is passed straight to the service; its meaning is defined there.
            LoadWorkplacesCommand = new AsyncRelayCommand(async () => await _loginContextService.LoadWorkplacesAsync(true));

            // PropertyChangedEventManager subscribes weakly, so the long-lived context service
            // does not keep this view model alive. Each handler fires only for the named property.
            PropertyChangedEventManager.AddHandler(_loginContextService, OnLoginContextRemoteUsersPropertyChanged, nameof(ILoginContextService.RemoteUsers));
            PropertyChangedEventManager.AddHandler(_loginContextService, OnLoginContextWorkpacesPropertyChanged, nameof(ILoginContextService.AvailableWorkplaces));

            // Selection defaults must be set before the start screen is chosen and before the view
            // binds. Without them SelectedRemoteUser and the workplace stay null and
            // CanRemoteSignIn is false.
            UpdateSelectedRemoteUsersDefault();
            UpdateSelectedWorkplaceDefaults();

            // Go straight to the login screen only when at least one real user exists. A list
            // holding only the placeholder entry, or an empty list, shows the welcome screen with
            // the first sign-in and sign-up commands.
            if (_loginContextService.RemoteUsers.Any(r => r.OverriddenName != NotInListItemName))
                State = RemoteLoginState.LoginScreen;
            else
                State = RemoteLoginState.WelcomeScreen;
        }

        /// <summary>
        /// The workplace collection was replaced or reloaded, so the current selection may refer to
        /// an object that is no longer in it. Re-selecting by number fixes that, and
        /// CanRemoteSignIn depends on the selection.
        /// </summary>
        private void OnLoginContextWorkpacesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateSelectedWorkplaceDefaults();
            OnPropertyChanged(nameof(AvailableWorkplaces));
            OnPropertyChanged(nameof(CanRemoteSignIn));
        }

        private void OnLoginContextRemoteUsersPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Pass the current user's id so that a reload keeps the same person selected when they
            // are still in the new list.
            UpdateSelectedRemoteUsersDefault(SelectedRemoteUser?.Id);
            OnPropertyChanged(nameof(RemoteUsers));
            OnPropertyChanged(nameof(SelectedRemoteUser));
            OnPropertyChanged(nameof(HasRemoteUsers));
        }

        /// <summary>
        /// Chooses the workplace after a list change. First it keeps the one with the same Number
        /// as the current selection, because the reloaded list holds new instances. Otherwise it
        /// uses the number saved in settings as LastKey. For example, with LastKey 1203 the
        /// workplace whose Number is "1203" is chosen. If nothing matches, FirstOrDefault sets the
        /// selection to null.
        /// </summary>
        private void UpdateSelectedWorkplaceDefaults()
        {
            if (SelectedRemoteSignInWorkplace?.Number != null)
            {
                // SingleOrDefault throws if two workplaces share a Number.
                var selectedWorkplace = AvailableWorkplaces.SingleOrDefault(p => p.Number == SelectedRemoteSignInWorkplace.Number);
                if (selectedWorkplace != null)
                {
                    SelectedRemoteSignInWorkplace = selectedWorkplace;
                    return;
                }
            }

            // Reading the user settings can throw, for example when the config file is broken. The
            // selection is then left as it is and the form still opens.
            try
            {
                SelectedRemoteSignInWorkplace = AvailableWorkplaces.FirstOrDefault(a => a.Number == Settings.Default.LastKey.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Picks the selected user in this order: the given id if it is still in the list, then the
        /// last user id saved in settings, then the first entry, which may be the placeholder. An
        /// empty list leaves the current selection untouched.
        /// </summary>
        private void UpdateSelectedRemoteUsersDefault(Guid? selectedUserId = null)
        {
            if (RemoteUsers.Any())
            {
                if (selectedUserId.HasValue && selectedUserId != null && selectedUserId != Guid.Empty)
                {
                    var currentUser = RemoteUsers.SingleOrDefault(p => p.Id == selectedUserId.Value);
                    if (currentUser != null)
                    {
                        SelectedRemoteUser = currentUser;
                        return;
                    }
                }

                // Guid.Empty doubles as "no saved user", so a failed settings read falls through
                // to the first entry.
                var lastUserId = Guid.Empty;
                try
                {
                    lastUserId = Settings.Default.LastRemoteUserId;
                }
                catch
                {
                }

                if (lastUserId != Guid.Empty)
                {
                    var lastUser = RemoteUsers.SingleOrDefault(p => p.Id == lastUserId);
                    if (lastUser != null)
                    {
                        SelectedRemoteUser = lastUser;
                        return;
                    }
                }

                SelectedRemoteUser = RemoteUsers.First();
            }
        }

        #region commands

        public ICommand RemoteSignInCommand { get; }
        public ICommand PortalSignUpCommand { get; }
        public ICommand PortalSignInCommand { get; }
        public ICommand LoadWorkplacesCommand { get; }
        public ICommand FirstPortalSignUpCommand { get; }
        public ICommand FirstPortalSignInCommand { get; }

        #endregion commands

        #region Bindable Properties

        private RemoteLoginState _state;

        public RemoteLoginState State
        {
            get => _state;
            set
            {
                // Both visibility properties derive from State, so they are notified here together
                // with it.
                if (_state == value) return;
                _state = value;
                OnPropertyChanged(nameof(State));
                OnPropertyChanged(nameof(LoginScreenVisiblity));
                OnPropertyChanged(nameof(WelcomeScreenVisiblity));
            }
        }

        public Visibility LoginScreenVisiblity =>
            State == RemoteLoginState.LoginScreen
                ? Visibility.Visible
                : Visibility.Collapsed;

        public Visibility WelcomeScreenVisiblity =>
            State == RemoteLoginState.WelcomeScreen
                ? Visibility.Visible
                : Visibility.Collapsed;

        public ObservableCollection<RemoteUserModel> RemoteUsers => _loginContextService.RemoteUsers;

        private RemoteUserModel _selectedRemoteUser;

        /// <summary>
        /// Setting this property also toggles the notification component: it is on only for the
        /// placeholder entry and off for real users or null. CanRemoteSignIn is re-raised because
        /// it rejects the placeholder.
        /// </summary>
        public RemoteUserModel SelectedRemoteUser
        {
            get => _selectedRemoteUser;
            set
            {
                if (_selectedRemoteUser == value) return;
                _selectedRemoteUser = value;

                if (_selectedRemoteUser?.OverriddenName == NotInListItemName)
                {
                    IsNotificationComponentActivated = true;
                }
                else
                {
                    IsNotificationComponentActivated = false;
                }

                OnPropertyChanged(nameof(SelectedRemoteUser));

                OnPropertyChanged(nameof(HasRemoteUsers));
                OnPropertyChanged(nameof(CanRemoteSignIn));
            }
        }

        public ObservableCollection<Workplace> AvailableWorkplaces =>
            _loginContextService.AvailableWorkplaces;

        private Workplace _selectedRemoteSignInWorkplace;

        public Workplace SelectedRemoteSignInWorkplace
        {
            get => _selectedRemoteSignInWorkplace;
            set
            {
                // Reference comparison; assigning an equal but different instance from a reloaded
                // list still refreshes the licence info below.
                if (_selectedRemoteSignInWorkplace == value) return;
                _selectedRemoteSignInWorkplace = value;
                // Rebuild the option list for the new workplace before the view is told the
                // selection changed.
                UpdateRemoteSignInLicenseInfo();
                OnPropertyChanged(nameof(SelectedRemoteSignInWorkplace));
                OnPropertyChanged(nameof(CanRemoteSignIn));
            }
        }

        private ObservableCollection<OptionInfo> _remoteSignInoptions = new ObservableCollection<OptionInfo>();

        public ObservableCollection<OptionInfo> RemoteSignInOptions
        {
            get => _remoteSignInoptions;
            set
            {
                if (_remoteSignInoptions == value) return;
                _remoteSignInoptions = value;
                OnPropertyChanged(nameof(RemoteSignInOptions));
            }
        }

        private string _pinCode;

        /// <summary>
        /// There is no equality short-circuit, so every keystroke raises notifications. Below four
        /// characters any earlier wrong-PIN error is cleared, so the error shows only while a
        /// full-length PIN is entered. CanRemoteSignIn then needs exactly four characters.
        /// </summary>
        public string PinCode
        {
            get => _pinCode;
            set
            {
                _pinCode = value;

                if (_pinCode.Length < 4)
                {
                    PinCodeErrorMessage = string.Empty;
                    PinCodeState = ComponentStateEnum.None;
                }
                
                OnPropertyChanged(nameof(PinCode));
                OnPropertyChanged(nameof(CanRemoteSignIn));
            }
        }

        private string _pinCodeErrorMessage;

        public string PinCodeErrorMessage
        {
            get => _pinCodeErrorMessage;
            set
            {
                if (_pinCodeErrorMessage == value) return;
                _pinCodeErrorMessage = value;
                OnPropertyChanged(nameof(PinCodeErrorMessage));
            }
        }

        private ComponentStateEnum _pinCodeState;

        public ComponentStateEnum PinCodeState
        {
            get => _pinCodeState;
            set
            {
                if (_pinCodeState == value) return;
                _pinCodeState = value;
                OnPropertyChanged(nameof(PinCodeState));
            }
        }

        private bool _isProcessing;

        public bool IsProcessing
        {
            get => _isProcessing;
            set
            {
                if (_isProcessing == value) return;
                _isProcessing = value;
                OnPropertyChanged(nameof(IsProcessing));
            }
        }

        private double _processingProgressValue;

        public double ProcessingProgressValue
        {
            get => _processingProgressValue;
            set
            {
                if (_processingProgressValue == value) return;
                _processingProgressValue = value;
                OnPropertyChanged(nameof(ProcessingProgressValue));
            }
        }

        private string _processingDescription;

        public string ProcessingDescription
        {
            get => _processingDescription;
            set
            {
                if (_processingDescription == value) return;
                _processingDescription = value;
                OnPropertyChanged(nameof(ProcessingDescription));
            }
        }

        private bool _isNotificationComponentActivated;

        public bool IsNotificationComponentActivated
        {
            get => _isNotificationComponentActivated;
            set
            {
                if (_isNotificationComponentActivated == value) return;
                _isNotificationComponentActivated = value;
                OnPropertyChanged(nameof(IsNotificationComponentActivated));
            }
        }

        #endregion Bindable Properties

        #region IM Properties

        /// <summary>
        /// True only for a non-empty list. The placeholder entry counts, so a list holding just
        /// that entry still reports users.
        /// </summary>
        public bool HasRemoteUsers => RemoteUsers != null && RemoteUsers.Any();

        /// <summary>
        /// Sign-in needs a workplace, a real user other than the placeholder, and a PIN of exactly
        /// four characters. A null PIN gives null Length, which is not equal to 4.
        /// </summary>
        public bool CanRemoteSignIn =>
            SelectedRemoteSignInWorkplace != null
            && SelectedRemoteUser != null
            && SelectedRemoteUser.OverriddenName != NotInListItemName
            && PinCode?.Length == 4;

        /// <summary>
        /// Compares the licence stop date with local time, inclusive; a stop date equal to now is
        /// still valid.
        /// </summary>
        public bool IsRemoteSignInLicenseValid => SelectedRemoteSignInWorkplace != null && SelectedRemoteSignInWorkplace.StopDate >= DateTime.Now;

        #endregion IM Properties

        #region Command handlers

        /// <summary>
        /// Full remote sign-in. It checks the workplace can run and verifies the PIN through
        /// GetAuthority. It refreshes an expired access token, updates the stored profile, sets the
        /// active licence and AppData user state, handles the shadow organization, saves the last
        /// choices and signs into the settings profile. Then it syncs catalogs, trims the audit log
        /// and reports success. A wrong PIN only marks the PIN box as an error. Any other exception
        /// shows an error window and destroys the AppData context.
        /// </summary>
        private async Task RemoteSignIn()
        {
            IsProcessing = true;
            try
            {
                // Returning here ends the attempt without a message from this method; the checker
                // receives the main window to own whatever it shows.
                if (!_programRunnableCheker.IsProgramRunnable(SelectedRemoteSignInWorkplace, GetMainWindow()))
                    return;

                var pinHash = _remoteUserService.GetPinHash(PinCode);
                // The stored authority is looked up by user id and PIN hash; a wrong PIN surfaces
                // as InvalidPinCodeException, caught at the bottom.
                var authority = await _remoteUserService.GetAuthority(SelectedRemoteUser.Id, pinHash);
                var token = new JwtSecurityToken(authority.AccessToken);

                // Flags for the rest of the flow. tokenChanged means new tokens must be saved.
                // profileChanged means the user list must be reloaded. tokenRefreshFailed means
                // continue without an access token: the profile check and shadow organization are
                // skipped, and the settings sync is told about it.
                var profileChanged = false;
                var tokenChanged = false;
                var tokenRefreshFailed = false;

                // ValidTo is in UTC, so it is compared with UtcNow. An unexpired token skips the
                // refresh entirely.
                if (DateTime.UtcNow > token.ValidTo)
                {
                    RefreshTokenResult refresh = null;
                    try
                    {
                        refresh = await _webManager.RefreshTokenAsync(authority.RefreshToken);
                    }
                    catch (InvalidOperationException ex) when (ex.InnerException is HttpRequestException && ex.InnerException.InnerException is WebException)
                    {
                        tokenRefreshFailed = true;
                    }
                    catch (Exception ex)
                    {
                        SendErrorWindow.ShowError("Не удалось обновить авторизационные данные — вход в программу недоступен", ex, GetMainWindow());
                        return;
                    }

                    if (!tokenRefreshFailed)
                    {
                        if (refresh.IsError)
                        {
                            // A standard OAuth refusal such as invalid_grant means the refresh
                            // token is no longer accepted, so the user must get a new PIN through
                            // the portal. Other error strings, such as a server error, are treated
                            // like a network failure and sign-in continues.
                            if (IsAuthorizationRefusal(refresh.Error))
                            {
                                MessageBox.Show("Не удалось обновить авторизационные данные. Нажмите \"Получить PIN-код\" и пройдите авторизацию повторно.");
                                return;
                            }

                            tokenRefreshFailed = true;
                        }
                        else
                        {
                            // The new tokens are held in memory here and persisted below, through
                            // SaveUser or UpdateAuthority.
                            authority.AccessToken = refresh.AccessToken;
                            authority.RefreshToken = refresh.RefreshToken;
                            tokenChanged = true;
                        }
                    }
                }

                if (!tokenRefreshFailed)
                {
                    UserProfileAttributes actualProfile = null;
                    byte fail = 0;
                    // Every path leaves the loop on its first pass. On success the saved user is
                    // rewritten only when tokens changed or the fetched profile differs from the
                    // selected user. On failure, refreshed tokens are still stored through
                    // UpdateAuthority so they are not lost. Without a refresh, nothing is written.
                    while (true)
                    {
                        try
                        {
                            var response = await _aiDosClient.GetProfile(authority.AccessToken);
                            actualProfile = response.Data.Attributes;
                            if (!tokenChanged)
                            {
                                var actual = RemoteUserModel.FromProfile(actualProfile);
                                if (SelectedRemoteUser.IsSameAs(actual))
                                    break;
                            }

                            await _remoteUserService.SaveUser(authority.AccessToken, authority.RefreshToken, pinHash, actualProfile);
                            profileChanged = true;

                            break;
                        }
                        catch
                        {
                            fail++;
                        }

                        // fail is 1 after the first caught exception, so this check passes on that
                        // pass.
                        if (fail != 1)
                            break;
                        if (!tokenChanged)
                            break;

                        await _remoteUserService.UpdateAuthority(authority.AccessToken, authority.RefreshToken, SelectedRemoteUser.Id, pinHash);
                        break;
                    }
                }

                if (profileChanged)
                {
                    // The saved user record changed, so the list is reloaded. The RemoteUsers
                    // handler re-selects the same user by id.
                    await _loginContextService.LoadRemoteUsersAsync();
                }

                // The returned flag is kept and later combined with the preset service's flag when
                // signing into the settings profile.
                _showOnboarding = await _remoteUserService.SaveProgramUser(SelectedRemoteUser.Id, SelectedRemoteUser.DisplayName);

                // The licence key comes from the selected workplace. A null key or an invalid
                // ticket stops sign-in with a message before any user state is set in AppData.
                BrokerDataClasses.AppData.ActiveKey = SelectedRemoteSignInWorkplace?.ToKey();
                if (BrokerDataClasses.AppData.ActiveKey == null)
                {
                    MessageBox.Show("Не удалось установить лицензию для использования");
                    return;
                }

                if (BrokerDataClasses.AppData.ActiveKey?.Profile?.ProfileState == TicketState.Invalid)
                {
                    MessageBox.Show("Полученная лицензия не действительна. Проверьте правильно ли установлены системные часы и/или дата.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                BrokerDataClasses.AppData.RemoteUser = SelectedRemoteUser;
                // A null token tells later code that the session runs without a fresh access token
                // after a failed refresh.
                BrokerDataClasses.AppData.RemoteUserAccessToken = tokenRefreshFailed ? null : authority.AccessToken;
                BrokerDataClasses.AppData.RemoteUserPinCodeHash = pinHash;

                // Clear any shadow-organization state from an earlier sign-in before ensuring it
                // for this licence's organization. The check runs only with a usable token, and
                // each outcome shows its own notice.
                _shadowOrganizationService.Reset();
                if (!tokenRefreshFailed)
                {
                    var ensureResult = await _shadowOrganizationService.EnsureAsync(authority.AccessToken, SelectedRemoteSignInWorkplace.Profile?.BIN,
                        SelectedRemoteSignInWorkplace.Profile?.CustomerShortName);
                    switch (ensureResult)
                    {
                        case ShadowOrganizationState.OkConfirmedElsewhere:
                            _shadowOrganizationService.NotifyConfirmedElsewhereOnce();
                            break;
                        case ShadowOrganizationState.EnsureFailed:
                            _shadowOrganizationService.NotifyEnsureFailedOnce();
                            break;
                    }
                }

                // Saves the chosen user and workplace as the defaults for the next launch.
                UpdateLoginProperties();

                var key = BrokerDataClasses.AppData.ActiveKey?.Profile;
                var success = true;
                // The settings profile is keyed by user id and the licence BIN. The name shown
                // falls back to the BIN when there is no short customer name, e.g. "Name,
                // 123456789012". Without a BIN this step is skipped and success stays true.
                if (!string.IsNullOrEmpty(key?.BIN))
                {
                    var organizationName = string.IsNullOrWhiteSpace(key.CustomerShortName) ? key.BIN : key.CustomerShortName;
                    var first = BrokerDataClasses.Bootstrap.Container.Resolve<IPropertyPresetService>().InitForOrganization(SelectedRemoteUser.Id, key.BIN, $"{SelectedRemoteUser.DisplayName}, {organizationName}");
                    success = await BrokerDataClasses.Bootstrap.Container.Resolve<ISettingsProfileSync>().SignIn(SelectedRemoteUser.Id, key.BIN, first.Item2 || _showOnboarding, tokenRefreshFailed);
                    await _loginContextService.ChooseSettingsProfileAsync(GetMainWindow());
                }

                // The user and context are set after the settings profile sign-in and before
                // catalog sync.
                BrokerDataClasses.AppData.SetUser(SelectedRemoteUser.Id, SelectedRemoteUser.DisplayName);
                BrokerDataClasses.AppData.InitializeContext(SelectedRemoteUser.Id);

                // A failed settings sync is not fatal; default settings are used and the user is
                // told.
                if (!success)
                {
                    MessageBox.Show("Не удалось загрузить ваши настройки. Сейчас используются стандартные, ваши загрузятся при следующем входе.", "Внимание!", MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                }

                // Failures inside catalog sync are logged there and do not stop sign-in.
                await SynchronizeCatalogs();

                try
                {
                    // A failed audit cleanup only shows a warning; the login still completes.
                    await _declarationAuditService.ClearOldEntries();
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Не удалось отчистить журнал аудита: {ex.Message}", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }

                _loginCompleteCallback(new LoginCompletionResult
                {
                    IsLoginSuccess = true,
                    UpdateFailureType = _updateFailureType
                });
            }
            catch (InvalidPinCodeException)
            {
                PinCodeState = ComponentStateEnum.Error;
            }
            catch (Exception ex)
            {
                SendErrorWindow.ShowError("Критическая ошибка при входе в программу", ex, GetMainWindow());
                // Undo any AppData context set up so far, so a later attempt starts clean.
                BrokerDataClasses.AppData.DestroyContext();
            }
            finally
            {
                IsProcessing = false;
            }
        }

        /// <summary>
        /// When catalog sync is enabled, this either waits for another running process to finish
        /// its sync or runs maintenance itself, on a worker thread. Progress events drive the
        /// processing overlay. Both handlers are always unsubscribed and the updating flag cleared
        /// in finally, and exceptions are only logged. The catalog services are then created with
        /// false after a sync attempt, or with true when sync is disabled.
        /// </summary>
        private async Task SynchronizeCatalogs()
        {
            if (AppData.IsCatSyncEnabled())
            {
                IsProcessing = true;
                CatSyncService.Ref().Initialize();
                AppData.IsCatalogsUpdating = true;
                SqliteTypesInitializer.Initialize();

                try
                {
                    // Subscribe before asking about an external sync, so progress reported for the
                    // other process's run also reaches the overlay and completes the wait.
                    CatSyncService.Ref().SyncStepChanged += OnSyncStepChanged;
                    CatSyncService.Ref().SyncCompleted += OnSyncCompleted;

                    var (isSyncRunning, isDifferentStructVersionAlreadyRunning) = await CatSyncService.Ref().IsExternalSyncRunning();
                    if (isSyncRunning)
                    {
                        // True when the other process finished its sync, so its result is adopted
                        // with SetImage. False when the pipe to it disconnected first, in which
                        // case this process runs maintenance itself and no longer listens for
                        // progress.
                        if (await WaitForOtherApp())
                        {
                            CatSyncService.Ref().SetImage();
                        }
                        else
                        {
                            await Task.Run(() => CatSyncService.Ref().Maintain(false));
                            CatSyncService.Ref().SyncStepChanged -= OnSyncStepChanged;
                            CatSyncService.Ref().SyncCompleted -= OnSyncCompleted;
                        }
                    }
                    else
                    {
                        // The returned flag is passed to Maintain unchanged when no external sync
                        // is running.
                        await Task.Run(() => CatSyncService.Ref().Maintain(isDifferentStructVersionAlreadyRunning));
                    }
                }
                catch (Exception ex)
                {
                    BrokerDataClasses.Service.GTDService.Logger.GetLogger().LogException(ex);
                }
                finally
                {
                    IsProcessing = false;
                    AppData.IsCatalogsUpdating = false;
                    CatSyncService.Ref().SyncStepChanged -= OnSyncStepChanged;
                    CatSyncService.Ref().SyncCompleted -= OnSyncCompleted;
                }

                AppData.CreateCatServices(false);
            }
            else
            {
                AppData.CreateCatServices(true);
            }
        }

        /// <summary>
        /// Waits for the first of three signals: pipe disconnect gives false, a step at 100 percent
        /// or a completed sync gives true. There is no timeout, so the wait lasts until one of them
        /// arrives. The field is cleared in finally so late events after the wait do nothing.
        /// </summary>
        private async Task<bool> WaitForOtherApp()
        {
            _catalogsSynchronizationTcs = new TaskCompletionSource<bool>();
            try
            {
                CatSyncService.Ref().PipeDisconnected += OnPipeDisconnected;
                return await _catalogsSynchronizationTcs.Task;
            }
            catch (Exception e)
            {
                BrokerDataClasses.Service.GTDService.Logger.GetLogger().LogException(e);
                return false;
            }
            finally
            {
                CatSyncService.Ref().PipeDisconnected -= OnPipeDisconnected;
                _catalogsSynchronizationTcs = null;
            }
        }

        private void OnPipeDisconnected(object sender, EventArgs e)
        {
            // TrySetResult ignores signals that arrive after the wait is already completed.
            _catalogsSynchronizationTcs?.TrySetResult(false);
        }

        /// <summary>
        /// async void event handler. Sync events may arrive off the UI thread, so bound properties
        /// are set through the dispatcher.
        /// </summary>
        private async void OnSyncStepChanged(object sender, SyncStepChangedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ProcessingDescription = e.Step;
                ProcessingProgressValue = e.Progress;
            });

            if (e.Progress == 100)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    IsProcessing = false;
                });
            }

            // The short delay lets the UI show 100 percent before an external-sync wait is
            // completed.
            if (e.Progress == 100)
            {
                await Task.Delay(100);
                _catalogsSynchronizationTcs?.TrySetResult(true);
            }
        }

        private void OnSyncCompleted(object sender, SyncCompletedEventArgs e)
        {
            _catalogsSynchronizationTcs?.TrySetResult(true);
            // The TCS is completed before the failure type is stored, so the awaiting code may
            // read _updateFailureType before it is set.
            _updateFailureType = e.UpdateFailureType;
        }

        #region PortalAuth

        private async Task PortalSignInAsync()
        {
            await PortalAuthAsync(_webManager.GetPortalSignInRequest());
        }

        private async Task PortalSignUpAsync()
        {
            await PortalAuthAsync(_webManager.GetPortalSignUpRequest());
        }

        /// <summary>
        /// Portal sign-in or sign-up from the login screen. It shows the web view and obtains
        /// tokens, with a user cancel closing it silently. It fetches the profile and closes the
        /// web view before the modal PIN dialog, so the dialog is not hidden behind it. On a
        /// confirmed non-blank PIN it stores the user. Every exit path closes the web view and ends
        /// processing.
        /// </summary>
        private async Task PortalAuthAsync(LoginRequest request)
        {
            _webViewControlCallback(WebViewCommandEnum.Open);
            IsProcessing = true;
            ProcessingDescription = string.Empty;
            ProcessingProgressValue = 0;

            try
            {
                // Kept in a field because PinCodeSetCompleted reads the tokens after the dialog.
                _loginResult = await _webManager.PortalAuthLoginAsync(request);

                if (_loginResult.IsError)
                {
                    if (_loginResult.Error == "UserCancel")
                    {
                        _webViewControlCallback(WebViewCommandEnum.Close);
                        return;
                    }
                    _webViewControlCallback(WebViewCommandEnum.Close);
                    MessageBox.Show("Не удалось авторизоваться - " + _loginResult.Error);
                    return;
                }


                try
                {
                    _profile = (await _aiDosClient.GetProfile(_loginResult.AccessToken)).Data.Attributes;
                }
                catch (Exception ex)
                {
                    _webViewControlCallback(WebViewCommandEnum.Close);
                    SendErrorWindow.ShowError("Ошибка при получении данных о профиле", ex, GetMainWindow());
                    return;
                }

                var pinCodeReturn = new PinCodeSetting() { Owner = GetMainWindow(), WindowStartupLocation = WindowStartupLocation.CenterOwner };

                _webViewControlCallback(WebViewCommandEnum.Close);
                var result = pinCodeReturn.ShowDialog();
                var pinCode = pinCodeReturn.PinCodeReturn;

                // ShowDialog returns bool?; only an explicit true counts as confirmed, while false
                // or null means the dialog was closed another way.
                if (result == true)
                {
                    if (!string.IsNullOrWhiteSpace(pinCode))
                        await PinCodeSetCompleted(pinCode);
                    else
                        MessageBox.Show("Ошибка при установке ПИН-кода. ПИН-код не был установлен");
                }
                else
                {
                    MessageBox.Show("Окно установки ПИН-кода была закрыто некорректно. ПИН-код не был установлен");
                }
            }
            catch (Exception e)
            {
                _webViewControlCallback(WebViewCommandEnum.Close);
                SendErrorWindow.ShowError($"Критическая ошибка при удалённой авторизации", e, GetMainWindow());
            }
            finally
            {
                IsProcessing = false;
            }
        }

        private async Task FirstPortalSignInAsync()
        {
            await FirstPortalAuthAsync(_webManager.GetPortalSignInRequest());
        }

        private async Task FirstPortalSignUpAsync()
        {
            await FirstPortalAuthAsync(_webManager.GetPortalSignUpRequest());
        }

        /// <summary>
        /// Same flow as PortalAuthAsync for the first sign-in from the welcome screen. The
        /// difference is that a successful PIN setup also switches State to the login screen, where
        /// the new user is now preselected.
        /// </summary>
        private async Task FirstPortalAuthAsync(LoginRequest request)
        {
            _webViewControlCallback(WebViewCommandEnum.Open);
            IsProcessing = true;
            ProcessingDescription = string.Empty;
            ProcessingProgressValue = 0;

            try
            {
                _loginResult = await _webManager.PortalAuthLoginAsync(request);

                if (_loginResult.IsError)
                {
                    if (_loginResult.Error == "UserCancel")
                    {
                        _webViewControlCallback(WebViewCommandEnum.Close);
                        return;
                    }
                    _webViewControlCallback(WebViewCommandEnum.Close);
                    MessageBox.Show("Не удалось авторизоваться - " + _loginResult.Error);
                    return;
                }


                try
                {
                    _profile = (await _aiDosClient.GetProfile(_loginResult.AccessToken)).Data.Attributes;
                }
                catch (Exception ex)
                {
                    _webViewControlCallback(WebViewCommandEnum.Close);
                    SendErrorWindow.ShowError("Ошибка при получении данных о профиле", ex, GetMainWindow());
                    return;
                }

                var pinCodeReturn = new PinCodeSetting() { Owner = GetMainWindow(), WindowStartupLocation = WindowStartupLocation.CenterOwner };

                _webViewControlCallback(WebViewCommandEnum.Close);
                var result = pinCodeReturn.ShowDialog();
                var pinCode = pinCodeReturn.PinCodeReturn;

                if (result == true)
                {
                    if (!string.IsNullOrWhiteSpace(pinCode))
                    {
                        await PinCodeSetCompleted(pinCode);
                        State = RemoteLoginState.LoginScreen;
                    }

                    else
                        MessageBox.Show("Ошибка при установке ПИН-кода. ПИН-код не был установлен");
                }
                else
                {
                    MessageBox.Show("Окно установки ПИН-кода была закрыто некорректно. ПИН-код не был установлен");
                }
            }
            catch (Exception e)
            {
                _webViewControlCallback(WebViewCommandEnum.Close);
                SendErrorWindow.ShowError($"Критическая ошибка при удалённой авторизации", e, GetMainWindow());
            }
            finally
            {
                IsProcessing = false;
            }
        }

        /// <summary>
        /// Saves the portal user with the new PIN's hash, and the onboarding flag is taken from
        /// SaveUser. It reloads the user list, selects the new user by the profile's user id, and
        /// refreshes the workplace choice. It pre-fills the PIN so a four-character PIN makes
        /// sign-in available at once, then clears the stored portal result and profile. A user id
        /// that is not a GUID makes Guid.Parse throw, which the calling method catches.
        /// </summary>
        private async Task PinCodeSetCompleted(string pinCode)
        {
            _showOnboarding = await _remoteUserService.SaveUser(_loginResult.AccessToken, _loginResult.RefreshToken, _remoteUserService.GetPinHash(pinCode), _profile);
            await _loginContextService.LoadRemoteUsersAsync();
            UpdateSelectedRemoteUsersDefault(Guid.Parse(_profile.User.Id));
            UpdateSelectedWorkplaceDefaults();
            PinCode = pinCode;
            _loginResult = null;
            _profile = null;
            PinCodeState = ComponentStateEnum.None;
            IsNotificationComponentActivated = false;
        }

        #endregion PortalAuth

        #endregion Command handlers

        /// <summary>
        /// Owner for dialogs and error windows: the active window if any, else the application's
        /// main window.
        /// </summary>
        private Window GetMainWindow() => Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? Application.Current.MainWindow;

        #region Private Methods
        /// <summary>
        /// Standard OAuth token-endpoint error codes, compared case-insensitively, that mean the
        /// server refused the refresh token rather than failed temporarily.
        /// </summary>
        private static readonly string[] OAuthProtocolErrors = new[]
        {
            "invalid_request", "invalid_client", "invalid_grant", "unauthorized_client", "unsupported_grant_type", "invalid_scope",
        };

        private static bool IsAuthorizationRefusal(string error) =>
            OAuthProtocolErrors.Contains(error, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Persists the chosen user id and workplace number as the next launch's defaults and
        /// counts changes in metrics. A workplace number that does not convert to int is skipped
        /// silently. If saving hits a ConfigurationException, such as a corrupt user config file,
        /// the file named by the exception or its inner one is deleted. Settings are then reset and
        /// both values written again, and any failure there is swallowed.
        /// </summary>
        private void UpdateLoginProperties()
        {
            bool keyChanged = false;
            bool remoteUserChanged = false;
            try
            {
                if (SelectedRemoteUser != null)
                {
                    remoteUserChanged = Settings.Default.LastRemoteUserId != SelectedRemoteUser.Id;
                    Settings.Default.LastRemoteUserId = SelectedRemoteUser.Id;
                }

                try
                {
                    // Compared as strings: LastKey 1203 against Number "1203" counts as unchanged,
                    // while "1204" sets keyChanged.
                    keyChanged = Settings.Default.LastKey.ToString() != SelectedRemoteSignInWorkplace.Number;
                    Settings.Default.LastKey = Convert.ToInt32(SelectedRemoteSignInWorkplace.Number);
                }
                catch { }

                Settings.Default.Save();
            }
            catch (System.Configuration.ConfigurationException ex)
            {
                try
                {
                    var path = ex.Filename ?? ((System.Configuration.ConfigurationException)ex.InnerException)?.Filename;
                    if (path != null)
                    {
                        System.IO.File.Delete(path);
                    }

                    Settings.Default.Reset();

                    if (SelectedRemoteUser != null)
                    {
                        Settings.Default.LastRemoteUserId = SelectedRemoteUser.Id;
                    }

                    try
                    {
                        Settings.Default.LastKey = Convert.ToInt32(SelectedRemoteSignInWorkplace.Number);
                    }
                    catch { }

                    Settings.Default.Save();
                }
                catch { }
            }

            // The change flags keep the values computed before any exception, so metrics are still
            // counted after a config recovery.
            if (keyChanged)
                Metrics.Inc("entrance_key_changed");

            if (remoteUserChanged)
                Metrics.Inc("entrance_remote_user_changed");
        }

        /// <summary>
        /// Rebuilds the option list only for a workplace whose licence is still valid; otherwise
        /// the previous list stays. Cloud-service options are left out, and a first row showing the
        /// licence end date is inserted at the top.
        /// </summary>
        private void UpdateRemoteSignInLicenseInfo()
        {
            if (IsRemoteSignInLicenseValid)
            {
                RemoteSignInOptions = new ObservableCollection<OptionInfo>(
                    SelectedRemoteSignInWorkplace.Options.Where(p => !p.IsCloudService));

                RemoteSignInOptions.Insert(0, new OptionInfo
                {
                    PacketName = "Дата окончания лицензии",
                    EndDate = SelectedRemoteSignInWorkplace.StopDate
                });

                OnPropertyChanged(nameof(RemoteSignInOptions));
            }

            OnPropertyChanged(nameof(IsRemoteSignInLicenseValid));
        }

        #endregion Private Methods

        #region View Event Handlers

        public void OnEnter()
        {
        }

        public void OnExit()
        {
        }

        #endregion View Event Handlers

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised synchronously on the caller's thread; the sync handler uses the dispatcher before
        /// setting properties for this reason.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged members
    }
}
