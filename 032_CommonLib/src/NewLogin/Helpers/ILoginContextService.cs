#nullable    enable
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using BrokerDataClasses.Personalization.Models;

namespace CommonLib.NewLogin.Helpers;

/// <summary>
/// Provides login-related services and data on behalf of the application UI.
/// </summary>
/// <remarks>
/// Implementations of <see cref="ILoginContextService"/> encapsulate the logic required to load legacy and
/// remote users and the workplaces available in the current remote session. Callers can subscribe to
/// <see cref="INotifyPropertyChanged.PropertyChanged"/> on the service instance to be informed of changes.
/// </remarks>
public interface ILoginContextService : INotifyPropertyChanged
{
    /// <summary>
    /// Legacy login users.
    /// </summary>
    ObservableCollection<string> LegacyUsers { get; }
    
    /// <summary>
    /// Remote login users.
    /// </summary>
    ObservableCollection<RemoteUserModel> RemoteUsers { get; }
    
    /// <summary>
    /// Returns all known workplaces on the remote host
    /// </summary>
    ObservableCollection<Workplace> Workplaces { get; }
    
    /// <summary>
    /// Gets the available workplaces in the remote session.
    /// </summary>
    ObservableCollection<Workplace> AvailableWorkplaces { get; }
    
    /// <summary>
    /// Asynchronously loads the workplaces.
    /// </summary>
    /// <param name="forceUpdate">
    /// When <c>true</c>, forces a reload of the data.
    /// </param>
    /// <returns>
    /// A task that completes once the workplaces have been loaded.
    /// </returns>
    Task LoadWorkplacesAsync(bool forceUpdate = false);
     
    /// <summary>
    /// Asynchronously loads the legacy users.
    /// </summary>
    Task LoadLegacyUsersAsync();
    
    /// <summary>
    /// Asynchronously loads the remote users.
    /// </summary>
    Task LoadRemoteUsersAsync();

    /// <summary>
    /// Asynchronously selects a settings profile (workplace) and updates the remote host accordingly.
    /// </summary>
    /// <param name="dialogOwnerWindow">The owning window for displayed modal dialogs.</param>
    Task ChooseSettingsProfileAsync(Window dialogOwnerWindow);
}
