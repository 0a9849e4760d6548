/*
 * Window that shows the sync audit journal of one declaration. The constructor resolves
 * IDeclarationAuditService and makes the window its own binding source. On load it fetches the
 * audit entries and turns each one into a display-ready DeclarationAuditPresenter, formatting
 * dates as text and converting each before and after state through StateModelToPresenter. It then
 * swaps in a new AuditHistory collection and selects the last entry. Any failure while loading is
 * shown in a message box, and the window closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Broker.DeclarationSyncAudit.Models;
using static BrokerDataClasses.Bootstrap;
using BrokerDataClasses.DeclarationSyncAudit;
using BrokerDataClasses.DeclarationSyncAudit.Models;

namespace Broker.DeclarationSyncAudit;

public partial class DeclarationAuditWindow : Window, INotifyPropertyChanged
{
	private Guid _declarationId;

	private System.Collections.ObjectModel.ObservableCollection<DeclarationAuditPresenter> _auditHistory;

	private DeclarationAuditPresenter _selectedAuditEntry;

	private IDeclarationAuditService _declarationAuditService;

	public System.Collections.ObjectModel.ObservableCollection<DeclarationAuditPresenter> AuditHistory
	{
		get
		{
			return _auditHistory;
		}
		set
		{
			_auditHistory = value;
			OnPropertyChanged("AuditHistory");
		}
	}

	public DeclarationAuditPresenter SelectedAuditEntry
	{
		get
		{
			return _selectedAuditEntry;
		}
		set
		{
			_selectedAuditEntry = value;
			OnPropertyChanged("SelectedAuditEntry");
		}
	}

	public DeclarationAuditWindow(Guid declarationId, string declarationNumber)
	{
		InitializeComponent();
		// The window binds to its own properties, so setting AuditHistory and SelectedAuditEntry
		// raises PropertyChanged for the XAML.
		DataContext = this;
		Title = "Журнал синхронизации ДТ №" + declarationNumber;
		_declarationId = declarationId;
		_declarationAuditService = BrokerDataClasses.Bootstrap.Container.Resolve<IDeclarationAuditService>();
		// Starts with an empty collection so the list has a valid source before Window_Loaded
		// replaces it.
		AuditHistory = new System.Collections.ObjectModel.ObservableCollection<DeclarationAuditPresenter>();
	}

	/// <summary>
	/// Builds the presenters in a plain list first and assigns one new collection at the end, so
	/// the UI gets a single AuditHistory change instead of one update per entry.
	/// </summary>
	private async void Window_Loaded(object sender, RoutedEventArgs e)
	{
		try
		{
			List<DeclarationAuditPresenter> entries = new List<DeclarationAuditPresenter>();
			IEnumerable<DeclarationAuditAggregateModel> auditEntries = await _declarationAuditService.GetEntries(_declarationId);
			foreach (DeclarationAuditAggregateModel item in auditEntries)
			{
				DeclarationAuditPresenter presenter = new DeclarationAuditPresenter
				{
					EventDate = item.Audit.EventDate.ToString("dd.MM.yyyy (HH:mm:ss)"),
					Source = item.Audit.Source.ToString(),
					FromState = StateModelToPresenter(item.FromState),
					ToState = StateModelToPresenter(item.ToState)
				};
				entries.Add(presenter);
			}
			AuditHistory = new System.Collections.ObjectModel.ObservableCollection<DeclarationAuditPresenter>(entries);
			// Queued at Background priority so it runs after higher-priority layout and render
			// work for the new items. ScrollIntoView then acts on a list that is already laid out.
			// With 5 items, SelectedIndex becomes 4, the last entry.
			Dispatcher.Invoke(delegate
			{
				if (auditHistoryList.Items.Count != 0)
				{
					auditHistoryList.SelectedIndex = auditHistoryList.Items.Count - 1;
					auditHistoryList.ScrollIntoView(auditHistoryList.SelectedItem);
				}
			}, System.Windows.Threading.DispatcherPriority.Background);
		}
		catch (Exception ex)
		{
			MessageBox.Show(ex.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
			Close();
		}
	}

	/// <summary>
	/// Copies a state model field by field. Enum-like values become strings, and a null
	/// DateModified or SyncDocumentCloudDateModified becomes "—" instead of an empty cell.
	/// </summary>
	private DeclarationAuditStatePresenter StateModelToPresenter(DeclarationAuditStateModel model)
	{
		return new DeclarationAuditStatePresenter
		{
			StateType = model.StateType,
			StateDescription = model.StateDescription,
			LastSyncState = model.LastSyncState.ToString(),
			DeclarationNumId = model.DeclarationNumId,
			SyncStatus = model.SyncStatus.ToString(),
			DocumentCloudVersion = model.DocumentCloudVersion,
			SyncDocumentCloudVersion = model.SyncDocumentCloudVersion,
			IsLocalChangedOnly = model.IsLocalChangedOnly,
			IsCloudOnly = model.IsCloudOnly,
			DateModified = model.DateModified?.ToString("dd.MM.yyyy (HH:mm:ss)") ?? "—",
			SyncDocumentCloudDateModified = model.SyncDocumentCloudDateModified?.ToString("dd.MM.yyyy (HH:mm:ss)") ?? "—",
			ExceptionMessage = model.ExceptionMessage,
			ExceptionStackTrace = model.ExceptionStackTrace
		};
	}

	public event PropertyChangedEventHandler PropertyChanged;

	protected void OnPropertyChanged(string propertyName)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
