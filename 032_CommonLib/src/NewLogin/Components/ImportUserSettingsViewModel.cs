/*
 * Backs a dialog where the user picks which settings to carry over: grouped tiles for other
 * organizations and for computer users, plus a separate standard-settings tile. ForPendingChoice
 * builds the model only when the sync has a pending choice and at least one source exists;
 * otherwise it returns null, after keeping the current settings when there are no sources.
 * Selection is held as a single SelectedTile on the owner, and each tile derives IsSelected from
 * it. Apply either keeps the current settings or awaits a transfer, then marks the choice
 * completed and raises RequestClose. Decline keeps the current settings if nothing has completed
 * yet, and refuses while a transfer is running.
 */
using BrokerDataClasses;
using BrokerDataClasses.Service;
using BrokerDataClasses.Service.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace CommonLib.NewLogin.Components;

/// <summary>
/// A tile with a null Source stands for starting from standard settings.
/// </summary>
public class SettingsTileViewModel : INotifyPropertyChanged
{
    private readonly ImportUserSettingsViewModel _owner;

    public SettingsSource? Source { get; }

    public string Name { get; }

    public string? Description { get; }

    public bool IsSelected
    {
        get
        {
            return _owner.SelectedTile == this;
        }
        set
        {
            // Setting false is ignored, so a tile is deselected only by selecting another one,
            // which behaves like a radio group.
            if (value)
            {
                _owner.SelectedTile = this;
            }
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public SettingsTileViewModel(ImportUserSettingsViewModel owner, SettingsSource? source, string name, string? description)
    {
        _owner = owner;
        Source = source;
        Name = name;
        Description = description;
    }

    /// <summary>
    /// Called by the owner for both the old and the new selection, because IsSelected is computed
    /// and has no setter of its own to raise the change.
    /// </summary>
    internal void NotifySelection()
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
    }
}

public class SettingsTileGroup
{
    public string Title { get; }

    public IReadOnlyList<SettingsTileViewModel> Tiles { get; }

    public SettingsTileGroup(string title, IReadOnlyList<SettingsTileViewModel> tiles)
    {
        Title = title;
        Tiles = tiles;
    }
}

public class ImportUserSettingsViewModel : INotifyPropertyChanged
{
    private const string LegacyLoginDescription = "Старая форма входа";

    private readonly ISettingsProfileSync _sync;

    private readonly IDialogService _dialogService;

    private SettingsTileViewModel? _selectedTile;

    /// <summary>
    /// True only while Transfer is awaited; Decline reads it to keep the window open.
    /// </summary>
    private bool _transferring;

    public IReadOnlyList<SettingsTileGroup> Groups { get; }

    /// <summary>
    /// Плитка «Начать со стандартных настроек».
    /// </summary>
    public SettingsTileViewModel StandardSettings { get; }

    /// <summary>
    /// Set after a successful Apply or by Decline, after which Decline no longer touches the sync.
    /// </summary>
    public bool IsCompleted { get; private set; }

    public SettingsTileViewModel? SelectedTile
    {
        get
        {
            return _selectedTile;
        }
        set
        {
            // The old tile is captured before being overwritten, so both tiles can report their
            // changed IsSelected.
            SettingsTileViewModel? selectedTile = _selectedTile;
            _selectedTile = value;
            selectedTile?.NotifySelection();
            value?.NotifySelection();
            OnPropertyChanged("SelectedTile");
            ApplyCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// «Применить» — выполняет выбранный перенос и закрывает окно.
    /// </summary>
    public AsyncRelayCommand ApplyCommand { get; }

    public static async Task<ImportUserSettingsViewModel?> ForPendingChoice(ISettingsProfileSync sync, string? lastUserName)
    {
        if (!sync.IsChoicePending)
        {
            return null;
        }
        SettingsSources sources = await sync.GetSources();
        // With nothing to import, the choice is settled at once by keeping the current settings,
        // and no dialog is needed.
        if (sources.OtherOrganizations.Count == 0 && sources.ComputerUsers.Count == 0)
        {
            sync.KeepCurrentSettings();
            return null;
        }
        return new ImportUserSettingsViewModel(sync, sources, lastUserName);
    }

    public event EventHandler? RequestClose;

    private ImportUserSettingsViewModel(ISettingsProfileSync sync, SettingsSources sources, string? lastUserName)
    {
        _sync = sync;
        // The dialog service comes from the container at construction time and is used only to
        // report a failed transfer.
        _dialogService = Bootstrap.Container.Resolve<IDialogService>();
        List<SettingsTileGroup> list = new List<SettingsTileGroup>();
        if (sources.OtherOrganizations.Count > 0)
        {
            list.Add(new SettingsTileGroup("Вы в других организациях", sources.OtherOrganizations.Select(Tile).ToList()));
        }
        if (sources.ComputerUsers.Count > 0)
        {
            // A legacy-login user whose name matches lastUserName gets a description marking the
            // last sign-in; every other source uses its own description.
            list.Add(new SettingsTileGroup("Пользователи этого компьютера", (from s in sources.ComputerUsers
                                                                              select s.IsLegacyUser && s.Name == lastUserName ? Tile(s, "Старая форма входа, последний вход на этом компьютере") : Tile(s)).ToList()));
        }
        Groups = list;
        StandardSettings = new SettingsTileViewModel(this, null, "Начать со стандартных настроек", "Начальные настройки, как после установки программы");
        // Apply stays disabled until some tile, including the standard one, is selected.
        ApplyCommand = new AsyncRelayCommand(Apply, () => SelectedTile != null);
    }

    public async Task Apply()
    {
        // A local copy keeps the tile fixed across the await, so the error message names the tile
        // that was actually being transferred.
        SettingsTileViewModel selectedTile = SelectedTile;
        if (selectedTile == null)
        {
            return;
        }
        if (selectedTile.Source == null)
        {
            _sync.KeepCurrentSettings();
        }
        else
        {
            try
            {
                _transferring = true;
                await _sync.Transfer(selectedTile.Source);
            }
            catch (Exception ex)
            {
                // On failure the method returns without setting IsCompleted, so the window stays
                // open and the user can choose again.
                GTDService.Logger.GetLogger().LogException(ex);
                _dialogService.ShowMessage("Не удалось перенести настройки «" + selectedTile.Name + "». Выберите другой вариант или начните со стандартных настроек.\n" + ex.Message, "Перенос настроек", DialogButtons.Ok, DialogIcon.Error);
                return;
            }
            finally
            {
                // Cleared in every case, so a later Decline or close is no longer blocked.
                _transferring = false;
            }
        }
        // Reached only after keeping the current settings or completing a transfer.
        IsCompleted = true;
        this.RequestClose?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Закрытие окна без явного выбора: текущие настройки сохраняются. Пока идёт перенос, окно
    /// не закрывается (false): выбор решит перенос.
    /// </summary>
    public bool Decline()
    {
        // A false result cancels the window's closing.
        if (_transferring)
        {
            return false;
        }
        if (!IsCompleted)
        {
            _sync.KeepCurrentSettings();
            IsCompleted = true;
        }
        return true;
    }

    private SettingsTileViewModel Tile(SettingsSource source)
    {
        return Tile(source, source.Description);
    }

    private SettingsTileViewModel Tile(SettingsSource source, string? description)
    {
        return new SettingsTileViewModel(this, source, source.Name, description);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged(string? propertyName)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
