/*
 * Loads the lists that views bind to (legacy user names, remote users and licence-backed
 * workplaces) and publishes each as a new ObservableCollection through a setter that raises
 * PropertyChanged. Each Load method fills its collection locally and assigns it in one step, so
 * bound views see one replacement instead of item-by-item changes. Workplace loading refreshes
 * licence data on a worker thread and also pushes the resulting keys into AppData. A separate
 * method opens a modal dialog for choosing a settings profile to import.
 */
using BrokerDataClasses;
using BrokerDataClasses.Personalization;
using BrokerDataClasses.Personalization.Models;
using BrokerDataClasses.Service;
using STS.Info;
using Sector.Account;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Unity;
using CommonLib.NewLogin.Components;

namespace CommonLib.NewLogin.Helpers;

public class LoginContextService : ILoginContextService, INotifyPropertyChanged
{
    private readonly ILegacyUserService _legacyUserService;
    private readonly IRemoteUserService _remoteUserService;
    private ObservableCollection<string> _legacyUsers = new ObservableCollection<string>();
    private ObservableCollection<RemoteUserModel> _remoteUsers = new ObservableCollection<RemoteUserModel>();
    private ObservableCollection<Workplace> _workplaces = new ObservableCollection<Workplace>();

    public ObservableCollection<string> LegacyUsers
    {
        get => _legacyUsers;
        private set
        {
            // This is a reference comparison only, and the Load methods always assign a new
            // collection, so every load raises the notification.
            if (_legacyUsers == value)
                return;

            _legacyUsers = value;
            OnPropertyChanged(nameof(LegacyUsers));
        }
    }

    public ObservableCollection<RemoteUserModel> RemoteUsers
    {
        get => _remoteUsers;
        private set
        {
            if (_remoteUsers == value)
                return;

            _remoteUsers = value;
            OnPropertyChanged(nameof(RemoteUsers));
        }
    }

    public ObservableCollection<Workplace> Workplaces
    {
        get => _workplaces;
        private set
        {
            if (_workplaces == value)
                return;

            _workplaces = value;
            OnPropertyChanged(nameof(Workplaces));
            // AvailableWorkplaces is computed from Workplaces, so its listeners must be told
            // whenever Workplaces is replaced.
            OnPropertyChanged(nameof(AvailableWorkplaces));
        }
    }

    public ObservableCollection<Workplace> AvailableWorkplaces
    {
        get
        {
            // Each read returns a new copy, so adding or removing items in the result leaves
            // Workplaces unchanged, and a null or empty source yields an empty collection.
            if (Workplaces == null || Workplaces.Count == 0)
                return new ObservableCollection<Workplace>();

            return new ObservableCollection<Workplace>(Workplaces);
        }
    }

    public LoginContextService(
        ILegacyUserService legacyUserService,
        IRemoteUserService remoteUserService)
    {
        _legacyUserService = legacyUserService;
        _remoteUserService = remoteUserService;
    }

    public async Task LoadLegacyUsersAsync()
    {
        var users = await _legacyUserService.GetLegacyUsersAsync();
        var results = new ObservableCollection<string>();

        foreach (var user in users)
        {
            results.Add(user);
        }

        LegacyUsers = results;
    }

    public async Task LoadRemoteUsersAsync()
    {
        var users = await _remoteUserService.GetUsers();
        var results = new ObservableCollection<RemoteUserModel>();

        foreach (var user in users)
        {
            results.Add(user);
        }

        // One extra entry carrying only OverriddenName is appended after the fetched users, so the
        // list has at least one item even when the service returns none.
        results.Add(new RemoteUserModel
        {
            OverriddenName = "Не нашли себя в списке?",
        });

        RemoteUsers = results;
    }

    public async Task LoadWorkplacesAsync(bool forceUpdate = false)
    {
        // Licence work runs on the thread pool, and Workplaces is assigned only after the await.
        var workplaces = await Task.Run(() =>
        {
            List<KeyInfo> keys = LicContext.GetKeys();

            foreach (KeyInfo key in keys)
            {
                key.LoadLicenseData();

                // Without forceUpdate, only keys whose licence is stopped get updated, and with it
                // every key does; with three keys and one stopped, that is one UpdateLicense call
                // normally and three when forced.
                if (!key.IsLicenseStop && !forceUpdate)
                    continue;

                // An exception from updating or reloading one key is swallowed and the loop moves
                // on to the next key.
                try
                {
                    key.UpdateLicense();
                    key.LoadLicenseData();
                }
                catch
                {
                }
            }

            // Only the first key of Virtual type is checked, and if LoadVirtualKey reports failure
            // it is dropped before the profile filter.
            KeyInfo virtualKey = keys.FirstOrDefault(a => a.WorkplaceType == WorkplaceType.Virtual);

            if (virtualKey != null && !LicContext.LoadVirtualKey(virtualKey))
            {
                keys.Remove(virtualKey);
            }

            List<Workplace> availableWorkplaces = keys
                .Where(p => p.IsProfileValid)
                .Select(p => new Workplace(p))
                .ToList();

            // AppData receives the same filtered set as Workplaces, and the active key is cleared
            // so none is selected.
            AppData.SetKeys(availableWorkplaces.Select(p => p.ToKey()).ToList());
            AppData.ActiveKey = null;

            return availableWorkplaces;
        });

        Workplaces = new ObservableCollection<Workplace>(workplaces);
    }

    public async Task ChooseSettingsProfileAsync(Window dialogOwnerWindow)
    {
        try
        {
            string lastUserName = null;
            // If reading the saved name fails, it stays null and is passed on as is.
            try { lastUserName = CommonLib.Properties.Settings.Default.LastUserName; } catch { }

            ImportUserSettingsViewModel model = await ImportUserSettingsViewModel.ForPendingChoice(Bootstrap.Container.Resolve<ISettingsProfileSync>(), lastUserName);
            // A null model means there is nothing to choose, so no dialog is shown.
            if (model is null)
                return;

            ImportUserSettings window = new ImportUserSettings(model)
            {
                Owner = dialogOwnerWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // The dialog is modal, so the task completes only after it closes.
            window.ShowDialog();
        }
        catch (Exception ex)
        {
            // Any failure in this flow is logged and counted instead of rethrown, so callers
            // awaiting it never see the exception.
            GTDService.Logger.GetLogger().LogException(ex);
            Services.Metrics.Inc("personalization_import_settings_exception");
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    
    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
