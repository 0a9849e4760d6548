/*
 * Window that lists a declaration's cloud versions and restores (branches) the declaration from a
 * chosen version. The visible panel follows ActiveScreen, which each async step sets: Loading
 * while work runs, then VersionsList, ErrorWithRetry, FatalError, Onboarding or
 * BranchedSuccessfully. The restore runs a three-step pipeline. It saves unsaved local documents
 * and syncs, then branches in the cloud, then downloads and stores the new version. Its state
 * object lets a retry resume at the step that failed. In the save step any failure leads to the
 * retry screen; in the other steps only InternetException does, and other errors are logged and
 * end on FatalError. Events notify the owner of sync progress, finished onboarding and a loaded
 * branch.
 */
using Broker.Services;
using BrokerDataClasses;
using Core;
using static BrokerDataClasses.Bootstrap;
using BrokerDataClasses.DocCloud;
using BrokerDataClasses.DocCloud.Models;
using BrokerDataClasses.DocCloud.Services;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DocSync;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using BrokerDataClasses.Service;
using STS.Info;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using IContainer = BrokerDataClasses.IContainer;

namespace Broker.DocCloud;
using DTS = BrokerDataClasses.DTS.DTS;
using GTD = BrokerDataClasses.GTD;

public partial class VersionsHistoryWindow : Window, INotifyPropertyChanged
{
	/// <summary>
	/// Replaced by the downloaded declaration after a successful load step, so later status checks
	/// see the restored version.
	/// </summary>
	private GTD _declaration;
	private readonly DeclarationSyncService _declarationSyncService;

	/// <summary>
	/// Holds the related DTS, KDT and PGC documents that the save step writes before syncing.
	/// </summary>
	private readonly DeclarationSyncContext _declarationSyncContext;

	/// <summary>
	/// When true at load time, the onboarding screen is shown instead of the history.
	/// CompleteOnboardingCommand clears it.
	/// </summary>
	private bool _showOnboarding;

	private string _declarationNumber;

	public string DeclarationNumber
	{
		get
		{
			return _declarationNumber;
		}
		private set
		{
			if (!(_declarationNumber == value))
			{
				_declarationNumber = value;
				OnPropertyChanged("DeclarationNumber");
			}
		}
	}

	/// <summary>
	/// Starts at Loading, so the close button stays hidden until the first operation reaches
	/// another screen.
	/// </summary>
	private VersionHistoryScreen _activeScreen = VersionHistoryScreen.Loading;

	public VersionHistoryScreen ActiveScreen
	{
		get
		{
			return _activeScreen;
		}
		set
		{
			if (_activeScreen != value)
			{
				_activeScreen = value;
				OnPropertyChanged("ActiveScreen");
				// IsCloseButtonVisible is derived from ActiveScreen and has no setter, so its
				// change must be raised here.
				OnPropertyChanged("IsCloseButtonVisible");
			}
		}
	}

	private ObservableCollection<VersionInfo> _versions;

	public ObservableCollection<VersionInfo> Versions
	{
		get
		{
			return _versions;
		}
		set
		{
			if (_versions != value)
			{
				_versions = value;
				OnPropertyChanged("Versions");
			}
		}
	}

	private VersionInfo _selectedVersion;

	public VersionInfo SelectedVersion
	{
		get
		{
			return _selectedVersion;
		}
		set
		{
			if (_selectedVersion != value)
			{
				_selectedVersion = value;
				OnPropertyChanged("SelectedVersion");
				// Whether BranchCommand can run depends on the selection, so the command
				// re-queries it on every change.
				BranchCommand.RaiseCanExecuteChanged();
			}
		}
	}

	private string _errorMessage;

	public string ErrorMessage
	{
		get
		{
			return _errorMessage;
		}
		set
		{
			if (_errorMessage != value)
			{
				_errorMessage = value;
				OnPropertyChanged("ErrorMessage");
			}
		}
	}

	private string _retryLabel;

	public string RetryActionLabel
	{
		get
		{
			return _retryLabel;
		}
		set
		{
			if (!(_retryLabel == value))
			{
				_retryLabel = value;
				OnPropertyChanged("RetryActionLabel");
			}
		}
	}

	public bool IsCloseButtonVisible => ActiveScreen != VersionHistoryScreen.Loading;

	public RelayCommand CloseCommand { get; private set; }

	public AsyncRelayCommand BranchCommand { get; private set; }

	public AsyncRelayCommand RetryCommand { get; private set; }

	public AsyncRelayCommand GoToVersionsCommand { get; private set; }

	public AsyncRelayCommand CompleteOnboardingCommand { get; private set; }

	public event EventHandler SyncBegan;
	public event ErrorEventHandler SyncFailed;
	public event EventHandler SyncCompleted;
	public event EventHandler OnboardingCompleted;
	public event EventHandler<DeclarationVersionBranchedEventArgs> DeclarationVersionBranched;

	/// <summary>
	/// Set only by SetupErrorWithRetryScreen and run by RetryCommand. If it was never set, the
	/// retry throws InvalidOperationException.
	/// </summary>
	private Func<Task> _retryDelegate;

	public VersionsHistoryWindow(GTD declaration, DeclarationSyncContext context, bool showOnboarding = false)
	{
		_declaration = declaration;
		_declarationSyncContext = context;
		_declarationSyncService = new DeclarationSyncService(this);
		_showOnboarding = showOnboarding;
		DeclarationNumber = "#" + _declaration.NumID;
		CloseCommand = new RelayCommand(delegate
		{
			Close();
		});
		BranchCommand = new AsyncRelayCommand(OnBranchCommandExecuted, CanBranchCommandExecute);
		RetryCommand = new AsyncRelayCommand(() => _retryDelegate?.Invoke() ?? throw new InvalidOperationException("RetryDelegate не установлен"));
		GoToVersionsCommand = new AsyncRelayCommand(LoadVersions);
		CompleteOnboardingCommand = new AsyncRelayCommand(OnCompleteOnboardingCommandExecuted);
		// The command properties raise no PropertyChanged, so they are created before the XAML is
		// loaded and its bindings first read them.
		InitializeComponent();
	}

	/// <summary>
	/// Raises OnboardingCompleted before the history loads, then continues into the same path as a
	/// normal start.
	/// </summary>
	private async Task OnCompleteOnboardingCommandExecuted()
	{
		_showOnboarding = false;
		this.OnboardingCompleted?.Invoke(this, EventArgs.Empty);
		await InitializeVersionsHistory();
	}

	/// <summary>
	/// Needs a selected version and a declaration status other than 2. That same value makes
	/// InitializeVersionsHistory show the blocked message.
	/// </summary>
	private bool CanBranchCommandExecute()
	{
		if (SelectedVersion != null)
		{
			return _declaration.Status != 2;
		}
		return false;
	}

	/// <summary>
	/// Nothing happens unless the modal dialog returns true. The dialog's SaveUnsaved choice picks
	/// the first step: SaveUnsaved when checked, otherwise straight to Branch.
	/// </summary>
	private async Task OnBranchCommandExecuted()
	{
		VersionBranchWindow versionBranchWindow = new VersionBranchWindow(SelectedVersion.Version)
		{
			Owner = this
		};
		if (versionBranchWindow.ShowDialog() == true)
		{
			ActiveScreen = VersionHistoryScreen.Loading;
			BranchPipelineState initialState = new BranchPipelineState
			{
				Step = ((!versionBranchWindow.SaveUnsaved) ? BranchPipelineStep.Branch : BranchPipelineStep.SaveUnsaved),
				VersionFrom = SelectedVersion.Version
			};
			await ExecuteBranchPipeline(initialState);
		}
	}

	/// <summary>
	/// Each block runs only when state.Step matches. A block that succeeds advances Step, so the
	/// next block runs in the same call. A block that fails returns with Step unchanged, and the
	/// retry lambda captures this same state object. For example, if branching fails offline, Step
	/// stays Branch, and Retry skips the save and calls BranchFromVersion again.
	/// </summary>
	private async Task ExecuteBranchPipeline(BranchPipelineState state)
	{
		if (state.Step == BranchPipelineStep.SaveUnsaved)
		{
			ActiveScreen = VersionHistoryScreen.Loading;
			this.SyncBegan?.Invoke(this, EventArgs.Empty);
			try
			{
				// DTS1 takes priority over DTS2. DTS1, KDT and PGC rebuild their XML properties
				// and are saved only when changed or never stored (empty ID), while DTS2 is saved
				// unconditionally.
				if (_declarationSyncContext.RelationDTS1 != null)
				{
					_declarationSyncContext.RelationDTS1.BuilXmlProperties();
					if (_declarationSyncContext.RelationDTS1.isNeedSave() || _declarationSyncContext.RelationDTS1.ID == Guid.Empty)
					{
						_declarationSyncContext.RelationDTS1.Save();
					}
				}
				else if (_declarationSyncContext.RelationDTS2 != null)
				{
					_declarationSyncContext.RelationDTS2.Save();
				}
				if (_declarationSyncContext.RelationKDT != null)
				{
					_declarationSyncContext.RelationKDT.BuildXmlProperties();
					if (_declarationSyncContext.RelationKDT.IsNeedSave() || _declarationSyncContext.RelationKDT.ID == Guid.Empty)
					{
						_declarationSyncContext.RelationKDT.Save();
					}
				}
				if (_declarationSyncContext.RelationPGC != null)
				{
					_declarationSyncContext.RelationPGC.BuildXmlProperties();
					if (_declarationSyncContext.RelationPGC.IsNeedSave() || _declarationSyncContext.RelationPGC.ID == Guid.Empty)
					{
						_declarationSyncContext.RelationPGC.Save();
					}
				}
				// Runs after the local saves so the sync sends their current content, tagged with
				// the BranchOrRecover action.
				await _declarationSyncService.SyncOverAction(_declaration, _declarationSyncContext, DeclarationSaveAction.BranchOrRecover);
			}
			catch (InternetException ex)
			{
				this.SyncFailed?.Invoke(this, new ErrorEventArgs(ex));
				SetupErrorWithRetryScreen("Нет подключения к интернету. Сохранить текущее состояние не удалось, восстановление отменено. Декларация осталась без изменений.", "Повторить", () => ExecuteBranchPipeline(state));
				return;
			}
			catch (Exception ex)
			{
				LoggerFactory.GetLogger().LogException(ex);
				this.SyncFailed?.Invoke(this, new ErrorEventArgs(ex));
				SetupErrorWithRetryScreen("Сохранить текущее состояние не удалось, восстановление отменено. Декларация осталась без изменений.", "Повторить", () => ExecuteBranchPipeline(state));
				return;
			}
			// Reached only when the saves and the sync succeeded. Advancing Step lets the branch
			// block run next.
			this.SyncCompleted?.Invoke(this, EventArgs.Empty);
			state.Step = BranchPipelineStep.Branch;
		}
		if (state.Step == BranchPipelineStep.Branch)
		{
			ActiveScreen = VersionHistoryScreen.Loading;
			try
			{
				using IContainer scope = BrokerDataClasses.Bootstrap.Container.CreateScope();
				ICloudService cloudService = scope.Resolve<ICloudService>();
				// NewVersion is kept in state so the load step, or a retry of it, downloads
				// exactly this version. The load step reads it with .Value.
				state.NewVersion = await cloudService.BranchFromVersion(_declaration.ID, state.VersionFrom);
				state.Step = BranchPipelineStep.Load;
			}
			catch (InternetException)
			{
				SetupErrorWithRetryScreen("Нет подключения к интернету, произвести восстановление из версии не удалось", "Повторить", () => ExecuteBranchPipeline(state));
				return;
			}
			catch (Exception ex)
			{
				LoggerFactory.GetLogger().LogException(ex);
				ActiveScreen = VersionHistoryScreen.FatalError;
				return;
			}
		}
		if (state.Step == BranchPipelineStep.Load)
		{
			ActiveScreen = VersionHistoryScreen.Loading;
			try
			{
				using IContainer scope2 = BrokerDataClasses.Bootstrap.Container.CreateScope();
				ICloudService cloudService2 = scope2.Resolve<ICloudService>();
				IDeclarationHeaderSyncService declarationHeaderSyncService = scope2.Resolve<IDeclarationHeaderSyncService>();
				// Headers are synced before the download.
				await declarationHeaderSyncService.SyncHeaders();
				GTDInfo declarationResult = await cloudService2.LoadDeclaration(_declaration.ID, state.NewVersion.Value);
				// Saves run on the thread pool but are awaited one by one, so the declaration is
				// stored before its related documents.
				await Task.Run(delegate
				{
					declarationResult.GTD.Save();
				});
				_declaration = declarationResult.GTD;
				if (declarationResult.DTS1 != null)
				{
					await Task.Run(delegate
					{
						declarationResult.DTS1.Save();
					});
				}
				else if (declarationResult.DTS2 != null)
				{
					await Task.Run(delegate
					{
						declarationResult.DTS2.Save();
					});
				}
				else
				{
					DTSLocalInfo dtsLocalInfo = await DTS.GetDTSLocalInfo(_declaration.ID);
					DTSLocalInfo dTSLocalInfo = dtsLocalInfo;
					if (dTSLocalInfo.Exists)
					{
						DTS.DeleteDTSFromDB(dTSLocalInfo.Id);
					}
				}
				if (declarationResult.KDT != null)
				{
					await Task.Run(delegate
					{
						declarationResult.KDT.Save();
					});
				}
				else
				{
					KDTLocalInfo kDTLocalInfo = await global::BrokerDataClasses.KDTKTS.KDTKTS.GetKDTLocalInfo(_declaration.ID);
					KDTLocalInfo kDTLocalInfo2 = kDTLocalInfo;
					if (kDTLocalInfo2.Exists)
					{
						global::BrokerDataClasses.KDTKTS.KDTKTS.DeleteKDTKTSFromDB(kDTLocalInfo2.Id);
					}
				}
				if (declarationResult.PGC != null)
				{
					await Task.Run(delegate
					{
						declarationResult.PGC.Save();
					});
				}
				else
				{
					PGCLocalInfo pGCLocalInfo = await global::BrokerDataClasses.PaymentGuaranteeCalculation.PGC.GetPGCLocalInfo(_declaration.ID);
					PGCLocalInfo pGCLocalInfo2 = pGCLocalInfo;
					if (pGCLocalInfo2.Exists)
					{
						global::BrokerDataClasses.PaymentGuaranteeCalculation.PGC.DeletePGCFromDB(pGCLocalInfo2.Id);
					}
				}
				// The DTS flag is true when either DTS1 or DTS2 came back with the version.
				this.DeclarationVersionBranched?.Invoke(this, new DeclarationVersionBranchedEventArgs(declarationResult.DTS1 != null || declarationResult.DTS2 != null, declarationResult.KDT != null, declarationResult.PGC != null));
			}
			catch (InternetException)
			{
				// The message names SelectedVersion.Version, the version branched from, not
				// NewVersion.
				SetupErrorWithRetryScreen($"Нет подключения к интернету, скачать восстановленную версию {SelectedVersion.Version} не удалось.", "Повторить", () => ExecuteBranchPipeline(state));
				return;
			}
			catch (Exception ex)
			{
				LoggerFactory.GetLogger().LogException(ex);
				ActiveScreen = VersionHistoryScreen.FatalError;
				return;
			}
		}
		// Reached only when every executed step succeeded, because each failure path returns
		// early.
		ActiveScreen = VersionHistoryScreen.BranchedSuccessfully;
	}

	/// <summary>
	/// Fetches the versions, maps them to VersionInfo and sorts them newest first before
	/// ApplyGraphLayout runs on that order. For example, versions 1, 2, 3 are shown as 3, 2, 1. On
	/// an offline failure, the retry action is this method itself.
	/// </summary>
	private async Task LoadVersions()
	{
		ActiveScreen = VersionHistoryScreen.Loading;
		try
		{
			using (IContainer scope = BrokerDataClasses.Bootstrap.Container.CreateScope())
			{
				ICloudService cloudService = scope.Resolve<ICloudService>();
				DeclarationVersionInfo[] versionInfos = await cloudService.GetVersions(_declaration.ID);
				List<VersionInfo> list = (from p in versionInfos.Select((DeclarationVersionInfo p) => VersionInfo.Create(p.Version, p.ParentVersion, p.Action, p.CreatedAt))
					orderby p.Version descending
					select p).ToList();
				VersionInfo.ApplyGraphLayout(list);
				Versions = new ObservableCollection<VersionInfo>(list);
			}
		}
		catch (InternetException)
		{
			SetupErrorWithRetryScreen("Нет подключения к интернету, история версий недоступна.", "Повторить", LoadVersions);
			return;
		}
		catch (Exception ex)
		{
			LoggerFactory.GetLogger().LogException(ex);
			ActiveScreen = VersionHistoryScreen.FatalError;
			return;
		}
		ActiveScreen = VersionHistoryScreen.VersionsList;
	}

	/// <summary>
	/// Message, label and delegate are set before the screen switch, so the error panel shows the
	/// current values when it appears.
	/// </summary>
	private void SetupErrorWithRetryScreen(string message, string retryActionLabel, Func<Task> retryAction)
	{
		ErrorMessage = message;
		RetryActionLabel = retryActionLabel;
		_retryDelegate = retryAction;
		ActiveScreen = VersionHistoryScreen.ErrorWithRetry;
	}

	/// <summary>
	/// A new, unsaved declaration closes the window at once. Otherwise onboarding comes first when
	/// requested, and the history loads directly when it is not.
	/// </summary>
	private async void Window_Loaded(object sender, RoutedEventArgs e)
	{
		if (_declaration.IsNew)
		{
			Close();
			throw new InvalidOperationException("ДТ должна быть сохранена");
		}
		if (_showOnboarding)
		{
			ActiveScreen = VersionHistoryScreen.Onboarding;
		}
		else
		{
			await InitializeVersionsHistory();
		}
	}

	/// <summary>
	/// For status 2, the retry screen's action is LoadVersions, so the list can still be opened
	/// while CanBranchCommandExecute keeps branching disabled. This catch only handles exceptions
	/// that LoadVersions itself does not catch.
	/// </summary>
	private async Task InitializeVersionsHistory()
	{
		try
		{
			ActiveScreen = VersionHistoryScreen.Loading;
			if (_declaration.Status == 2)
			{
				SetupErrorWithRetryScreen("Восстановление недоступно: декларации присвоен регистрационный номер.", "Перейти к истории", LoadVersions);
			}
			else
			{
				await LoadVersions();
			}
		}
		catch (Exception ex)
		{
			LoggerFactory.GetLogger().LogException(ex);
			ActiveScreen = VersionHistoryScreen.FatalError;
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// CallerMemberName supplies the caller's name when none is passed, although the setters here
	/// pass names explicitly.
	/// </summary>
	private void OnPropertyChanged([CallerMemberName] string name = "")
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}
}
