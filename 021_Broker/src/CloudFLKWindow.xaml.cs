/*
 * Runs a format check of the declaration in _gtd and shows the results in this window. On load it
 * saves or syncs the declaration through a cloud service and asks that service to validate it. It
 * then merges those results with two local check engines, AppData.ELFLK over the XML string and
 * AppData.FLK over the declaration object, into one sorted Items list. The counts, the summary
 * text, a CollectionViewSource grouped by importance and the commands all read that list. If the
 * cloud step fails, an unavailable view is shown, and RunLocalFLKCommand can then run only the
 * local engines. One of six views is visible at a time: every Show* method first calls
 * HideAllViews and then reveals its own view.
 */
using BrokerDataClasses;
using BrokerDataClasses.DocCloud;
using BrokerDataClasses.DocCloud.Models;
using BrokerDataClasses.DocSync;
using BrokerDataClasses.Service;
using Core;
using Broker.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using BrokerDataClasses.DocCloud.Services;
using CommonLib.Services;
using Metrics = Broker.Services.Metrics;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using ValidationResult = BrokerDataClasses.DocCloud.Models.ValidationResult;

namespace Broker
{
    public partial class CloudFLKWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The declaration being checked: NumID feeds the window title and ID is passed to the
        /// cloud Validate call.
        /// </summary>
        private readonly BrokerDataClasses.GTD _gtd;
        private readonly DeclarationSyncContext _syncContext;
        /// <summary>
        /// XML form of the declaration, given only to the AppData.ELFLK engine in both the cloud
        /// and local runs.
        /// </summary>
        private readonly string _xmlValue;
        private readonly IBoxNavigator _boxNavigator;
        /// <summary>
        /// Export invokes this callback before closing the window, while Retry closes first and
        /// then invokes _retryFLK.
        /// </summary>
        private readonly Action _exportDT;
        private readonly Action _retryFLK;
        /// <summary>
        /// Built with this window as argument; RunCloudFLK uses it only when AppData.IsAuthorized
        /// is true.
        /// </summary>
        private readonly DeclarationSyncService _declarationSyncService;

        /// <summary>
        /// Holds the expanded height while the window is collapsed, so that expanding can restore
        /// it.
        /// </summary>
        private double _prevHeight;
        /// <summary>
        /// Backing field for the item shown in the collapsed view and used by the next/previous
        /// commands.
        /// </summary>
        private FLKItem _currentItem;
        private bool _isException;
        private bool _isInternetException;
        private string _exceptionMessage;

        /// <summary>
        /// Replaced as a whole by each run rather than edited in place, so every binding that
        /// depends on it must be refreshed by hand with OnPropertyChanged.
        /// </summary>
        public List<FLKItem> Items { get; private set; } = new List<FLKItem>();

        public CloudFLKWindow(BrokerDataClasses.GTD gtd, DeclarationSyncContext syncContext, string xmlValue, IBoxNavigator boxNavigator, Action exportDT, Action retryFLK)
        {
            _gtd = gtd;
            _syncContext = syncContext;
            _xmlValue = xmlValue;
            _boxNavigator = boxNavigator;
            _exportDT = exportDT;
            _retryFLK = retryFLK;
            ChangeWindowSizeCommand = new RelayCommand(ChangeWindowSize);
            VisitCommand = new RelayCommand(Visit, CanVisit);
            InstructionsCommand = new RelayCommand(Instructions);
            ShowGroupedItemsCommand = new RelayCommand(ShowGroupedItems);
            HideGroupedItemsCommand = new RelayCommand(HideGroupedItems);
            NextMessageCommand = new RelayCommand(NextMessage, CanNextMessage);
            PrevMessageCommand = new RelayCommand(PrevMessage, CanPrevMessage);
            RetryCommand = new RelayCommand(Retry);
            ExportCommand = new RelayCommand(Export);
            CloseCommand = new RelayCommand(CloseFLK);
            RunLocalFLKCommand = new RelayCommand(_ => RunLocalFLK());

            // The leading character is prepended here, so the bound title needs no formatting of
            // its own.
            DeclarationNumber = "#" + gtd.NumID;

            _declarationSyncService = new DeclarationSyncService(this);

            InitializeComponent();
        }

        public string DeclarationNumber { get; private set; }

        /// <summary>
        /// Assigned only by RunCloudFLK; a local run raises a change for it but leaves the previous
        /// instance in place.
        /// </summary>
        public CollectionViewSource ViewSource { get; private set; }

        /// <summary>
        /// This count and the two below recount Items on every read; nothing is cached, so a run
        /// must raise their changes itself after replacing Items.
        /// </summary>
        public int ErrorCount
        {
            get { return Items != null ? Items.Count(a => a.ImportanceLevel == ImportanceLevel.Error) : 0; }
        }

        public int WarningCount
        {
            get { return Items != null ? Items.Count(a => a.ImportanceLevel == ImportanceLevel.Warning) : 0; }
        }

        public int AttentionCount
        {
            get { return Items != null ? Items.Count(a => a.ImportanceLevel == ImportanceLevel.Attention) : 0; }
        }

        public int ItemsCount
        {
            get { return Items != null ? Items.Count : 0; }
        }

        public bool IsAnyItems
        {
            get { return Items != null && Items.Count > 0; }
        }

        /// <summary>
        /// Lists only the non-zero categories after the total. For example, with 2 errors, 0
        /// warnings and 3 attention items it gives the total 5 followed by the error and attention
        /// parts, joined by one comma. If all three are zero, only the header and the final period
        /// remain.
        /// </summary>
        public string Summary2
        {
            get
            {
                var sb = new System.Text.StringBuilder();
                sb.Append($"Найдено несоответствий — {(ErrorCount + WarningCount + AttentionCount)}. Из них: ");
                // Becomes true once a part has been written, so that a comma goes only between two
                // present parts and never before the first one.
                var isSeparator = false;
                if (ErrorCount > 0)
                {
                    sb.Append($"критических — {ErrorCount}");
                    isSeparator = true;
                }

                if (WarningCount > 0)
                {
                    if (isSeparator)
                        sb.Append(", ");
                    sb.Append($"предупреждений — {WarningCount}");
                    isSeparator = true;
                }

                if (AttentionCount > 0)
                {
                    if (isSeparator)
                        sb.Append(", ");
                    sb.Append($"для сведения — {AttentionCount}");
                }

                sb.Append(".");

                return sb.ToString();
            }
        }

        /// <summary>
        /// Setting the same item again does nothing; a new item also raises changes for both
        /// navigation commands, so bindings that read them are refreshed.
        /// </summary>
        public FLKItem CurrentItem
        {
            get => _currentItem;
            set
            {
                if (_currentItem == value)
                    return;

                _currentItem = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(NextMessageCommand));
                OnPropertyChanged(nameof(PrevMessageCommand));
            }
        }

        /// <summary>
        /// IsException, IsInternetException and ExceptionMessage raise a change only when the value
        /// really differs, so repeated resets at the start of a run cost nothing.
        /// </summary>
        public bool IsException
        {
            get { return _isException; }
            set
            {
                if (_isException == value)
                    return;
                _isException = value;
                OnPropertyChanged();
            }
        }

        public bool IsInternetException
        {
            get { return _isInternetException; }
            set
            {
                if (_isInternetException == value)
                    return;
                _isInternetException = value;
                OnPropertyChanged();
            }
        }

        public string ExceptionMessage
        {
            get { return _exceptionMessage; }
            set
            {
                if (_exceptionMessage == value)
                    return;
                _exceptionMessage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Has a private setter with no notification of its own; every writer raises the change for
        /// IsWindowExpanded by hand.
        /// </summary>
        public bool IsWindowExpanded { get; private set; }
        /// <summary>
        /// Cleared at the start of RunCloudFLK and set only after a local run has shown its
        /// results; no change notification is raised for it.
        /// </summary>
        public bool IsLocalFLK { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised once at the end of every expand or collapse toggle.
        /// </summary>
        public event EventHandler WindowSizeChanged;
        /// <summary>
        /// SyncBegan fires before the save or sync, and SyncCompleted fires after it succeeds.
        /// SyncFailed carries the exception, which is then rethrown.
        /// </summary>
        public event EventHandler SyncBegan;
        public event System.IO.ErrorEventHandler SyncFailed;
        public event EventHandler SyncCompleted;

        public ICommand ChangeWindowSizeCommand { get; }
        public ICommand VisitCommand { get; }
        public ICommand InstructionsCommand { get; }
        public ICommand ShowGroupedItemsCommand { get; }
        public ICommand HideGroupedItemsCommand { get; }
        public ICommand NextMessageCommand { get; }
        public ICommand PrevMessageCommand { get; }
        public ICommand RetryCommand { get; }
        public ICommand ExportCommand { get; }
        public ICommand CloseCommand { get; }
        public ICommand RunLocalFLKCommand { get; }


        /// <summary>
        /// Passes false, so the button always toggles between the expanded and collapsed states.
        /// </summary>
        private void ChangeWindowSize(object parameter)
        {
            ChangeWindowSizeLogic(false);
        }

        /// <summary>
        /// With isVisited true, which is what Visit passes, it may only collapse: if the window is
        /// already collapsed it returns at once. In the expanded case it saves ActualHeight, sizes
        /// the window to its content, flips the flag, shows the collapsed view, renumbers the items
        /// and aligns the window to the owner's bottom edge.
        /// </summary>
        public void ChangeWindowSizeLogic(bool isVisited)
        {
            if (isVisited && !IsWindowExpanded)
                return;

            if (IsWindowExpanded)
            {
                _prevHeight = ActualHeight;
                SizeToContent = SizeToContent.Height;
            }
            else
            {
                SizeToContent = SizeToContent.Manual;
                Height = _prevHeight;
            }

            // The flag must flip before UpdateOrderNumber runs, because the numbering rule depends
            // on it.
            IsWindowExpanded = !IsWindowExpanded;
            OnPropertyChanged(nameof(IsWindowExpanded));

            if (IsWindowExpanded)
                ShowCloudFLKResult();
            else
                ShowCollapsedCloudResult();

            UpdateOrderNumber();

            if (IsWindowExpanded)
                WindowHelper.Center(this, true);
            else
                WindowHelper.AlignToOwnerBottom(this, false);

            WindowSizeChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Retry(object parameter)
        {
            Close();
            _retryFLK.Invoke();
        }

        private void Export(object parameter)
        {
            _exportDT.Invoke();
            Close();
        }

        private void CloseFLK(object parameter)
        {
            Close();
        }

        /// <summary>
        /// Steps through the full Items order, not just the visible rows, so items hidden inside a
        /// collapsed group are visited too. For example, from index 2 of 5 it moves to 3, and from
        /// index 4 nothing changes.
        /// </summary>
        private void NextMessage(object parameter)
        {
            if (Items == null || CurrentItem == null)
                return;

            var currentItemIndex = Items.IndexOf(CurrentItem);

            if (currentItemIndex < 0)
                return;

            currentItemIndex++;

            if (currentItemIndex >= Items.Count)
                return;

            CurrentItem = Items[currentItemIndex];

            WindowHelper.AlignToOwnerBottom(this, true);
        }

        /// <summary>
        /// Enabled when the current item is followed by another item in Items.
        /// </summary>
        private bool CanNextMessage(object parameter)
        {
            if (Items == null || CurrentItem == null)
                return false;

            var currentItemIndex = Items.IndexOf(CurrentItem);

            currentItemIndex++;

            if (currentItemIndex < 0 || currentItemIndex >= Items.Count)
                return false;

            return true;
        }

        /// <summary>
        /// Mirror of NextMessage: it moves one place back and stays put at index 0.
        /// </summary>
        private void PrevMessage(object parameter)
        {
            if (Items == null || CurrentItem == null)
                return;

            var currentItemIndex = Items.IndexOf(CurrentItem);

            if (currentItemIndex < 0)
                return;

            currentItemIndex--;

            if (currentItemIndex < 0)
                return;

            CurrentItem = Items[currentItemIndex];

            WindowHelper.AlignToOwnerBottom(this, true);
        }

        private bool CanPrevMessage(object parameter)
        {
            if (Items == null || CurrentItem == null)
                return false;

            var currentItemIndex = Items.IndexOf(CurrentItem);

            currentItemIndex--;

            if (currentItemIndex < 0)
                return false;

            return true;
        }

        /// <summary>
        /// The parameter must be an FLKItem. The item is marked visited and the window collapses if
        /// it is expanded. Then the navigator jumps to the item's goods number and box.
        /// </summary>
        private void Visit(object parameter)
        {
            CurrentItem = (FLKItem)parameter;
            CurrentItem.IsVisited = true;

            ChangeWindowSizeLogic(true);

            _boxNavigator.Navigate(CurrentItem.GoodsNumber, CurrentItem.Box);
        }

        /// <summary>
        /// Disables navigation for items whose Box is Box.None, since there is no box to go to.
        /// </summary>
        private bool CanVisit(object parameter)
        {
            var currentItem = (FLKItem) parameter;
            return currentItem != null && currentItem.Box != Box.None;
        }

        /// <summary>
        /// Opens the link with the shell only when it is an absolute http or https URI. A relative
        /// path or any other scheme is ignored without a message.
        /// </summary>
        private void Instructions(object parameter)
        {
            var currentItem = (FLKItem)parameter;
            if (!IsWebLink(currentItem.Url))
                return;
            System.Diagnostics.Process.Start(currentItem.Url);
        }

        private static bool IsWebLink(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri)
                   && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        private void ShowGroupedItems(object parameter)
        {
            GroupingLogic((FLKItem) parameter, true);
        }

        private void HideGroupedItems(object parameter)
        {
            GroupingLogic((FLKItem) parameter, false);
        }

        /// <summary>
        /// Sets IsVisible on every item whose Code equals the clicked item's Code, from whatever
        /// source. The clicked item is then forced visible again, and its show and hide buttons are
        /// swapped. For example, hiding a group of 4 with the same code leaves only the head
        /// visible. Afterwards the items are renumbered.
        /// </summary>
        private void GroupingLogic(FLKItem item, bool showGroupedItems)
        {
            if (item == null)
                return;

            var findedItems = Items.Where(a => a.Code == item.Code);

            foreach (var findedItem in findedItems)
                findedItem.IsVisible = showGroupedItems;

            item.IsVisible = true;
            item.IsGroupVisible = !showGroupedItems;
            item.IsHideGroupVisible = showGroupedItems;

            UpdateOrderNumber();
        }

        /// <summary>
        /// When collapsed, every item is numbered; when expanded, only visible ones are. For
        /// example, with A visible, B hidden and C visible, expanded gives A=1 and C=2, while
        /// collapsed gives A=1, B=2 and C=3.
        /// </summary>
        private void UpdateOrderNumber()
        {
            var index = 0;
            foreach (var item in Items.Where(a => !IsWindowExpanded || a.IsVisible))
            {
                index++;
                item.OrderNumber = index;
            }
        }

        /// <summary>
        /// DragMove needs the left button to be down, which this event guarantees.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void bClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// An async void handler, so this catch is the last place a fault from RunCloudFLK can be
        /// caught before reaching the dispatcher.
        /// </summary>
        private async void window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                await RunCloudFLK();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this,ex.ToString(),"Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Runs in three phases. Phase one saves and validates in the cloud, and any failure there
        /// shows the unavailable view and stops. Phase two runs the local engines. Phase three
        /// merges, sorts and publishes Items and picks the result or completed view.
        /// </summary>
        private async System.Threading.Tasks.Task RunCloudFLK()
        {
            try
            {
                // Resets the error state and cursor so the window starts from a clean state.
                IsException = false;
                IsInternetException = false;
                IsLocalFLK = false;
                ExceptionMessage = "";
                Mouse.OverrideCursor = null;

                WindowHelper.Center(this, true);

                ShowProgress("Выполняется анализ ДТ");
                ValidationResult[] validationResult = null;

                // Set to false by every catch below; it decides whether the local phase runs at
                // all.
                var cloudCompleated = true;

                try
                {
                    // The cloud service is resolved from a per-run scope and lives only as long as
                    // that scope.
                    using (var scope = Bootstrap.Container.CreateScope())
                    {
                        var cloudService = scope.Resolve<ICloudService>();

                        SyncBegan?.Invoke(this, EventArgs.Empty);

                        try
                        {
                            // Authorized users go through the sync service; everyone else saves
                            // straight through the cloud service, using the same save action in
                            // both cases.
                            if (AppData.IsAuthorized)
                                await _declarationSyncService.SyncOverAction(_gtd, _syncContext, DeclarationSaveAction.CheckAndEl);
                            else
                                await cloudService.SaveDeclaration(_gtd, DeclarationSaveAction.CheckAndEl);

                            SyncCompleted?.Invoke(this, EventArgs.Empty);
                        }
                        catch (Exception e)
                        {
                            SyncFailed?.Invoke(this, new System.IO.ErrorEventArgs(e));
                            // Rethrown after SyncFailed so that the typed catches below still
                            // classify the error and set the message.
                            throw;
                        }

                        ShowProgress("Поиск несоответствий в ДТ");

                        // Validation by declaration ID runs only after the save or sync has
                        // succeeded, because any failure above skips it.
                        validationResult = await cloudService.Validate(_gtd.ID);
                    }
                }
                catch (InternetException exception)
                {
                    cloudCompleated = false;
                    GTDService.Logger.GetLogger().LogException(exception);
                    ExceptionMessage = exception.GetLastExceptionMessage();
                    IsInternetException = true;
                    IsException = true;
                }
                catch (ServiceUnavailableException serviceEx)
                {
                    cloudCompleated = false;
                    GTDService.Logger.GetLogger().LogException(serviceEx);
                    ExceptionMessage = "Непредвиденная ошибка. В скором времени она будет устранена. Попробуйте выполнить проверку ФЛК позже или напишите в WhatsApp технической поддержки +7 (700) 555-01-23";
                    IsException = true;
                }
                catch (ServiceException serviceEx)
                {
                    cloudCompleated = false;
                    GTDService.Logger.GetLogger().LogException(serviceEx);
                    ExceptionMessage = "Непредвиденная ошибка. В скором времени она будет устранена. Попробуйте выполнить проверку ФЛК позже или напишите в WhatsApp технической поддержки +7 (700) 555-01-23";
                    IsException = true;
                }
                catch (TimeoutException serviceEx)
                {
                    cloudCompleated = false;
                    GTDService.Logger.GetLogger().LogException(serviceEx);
                    ExceptionMessage = "Превышено время ожидания ответа сервера. Проверьте скорость вашего интернет-соединения и повторно запустите ФЛК.";
                    IsException = true;
                }
                catch (OwnerConflictException serviceEx)
                {
                    cloudCompleated = false;
                    GTDService.Logger.GetLogger().LogException(serviceEx);
                    ExceptionMessage = "Не удалось выполнить облачный ФЛК. Система автоматически диагностирует неудачную попытку.";
                    IsException = true;
                }
                catch (Exception e)
                {
                    cloudCompleated = false;
                    GTDService.Logger.GetLogger().LogException(e);
                    ExceptionMessage = e.GetLastExceptionMessage();
                    IsException = true;
                }

                // Returning here skips the local engines entirely, but the finally block below
                // still runs.
                if (!cloudCompleated)
                {
                    ShowCloudFLKUnavailable();
                    return;
                }

                // The cloud run calls DisableAll before the local engines, while RunLocalFLK calls
                // EnableAll, so the two runs configure the engines differently.
                LocalFLKConfig.DisableAll();

                var elFunctionResults = AppData.ELFLK.Exec(1, _xmlValue);
                var flkResults = AppData.FLK.GetFunction(0).Exec(_gtd);
                var resultItems = new List<FLKItem>();

                if (elFunctionResults != null)
                    for (var index = 0; index < elFunctionResults.Count; index++)
                    {
                        var elem = elFunctionResults[index];
                        var item = ElCopyResultToFLKItem(elem);
                        resultItems.Add(item);
                    }

                if (flkResults != null)
                    for (var index = 0; index < flkResults.Count; index++)
                    {
                        var elem = flkResults[index];
                        var item = ProgramFLKToFLKItem(elem);
                        // Gives each program result a distinct code built from its position, for
                        // example FLK.PROGRAM.0, so GroupingLogic never merges two program
                        // results.
                        item.Code = $"FLK.PROGRAM.{index}";
                        resultItems.Add(item);
                    }

                // Groups the cloud results by Code. The first item of each group is visible, and
                // it shows the group button only if the group has more than one item. Each item
                // stores the number of the others. For example, 3 results with one code give a
                // visible head with count 2 and two hidden items, while a single result gives a
                // visible item with count 0.
                if (validationResult != null)
                    foreach (var itemsGroup in validationResult.GroupBy(a => a.Code))
                    {
                        var itemsCount = itemsGroup.Count();
                        var isGroup = itemsCount > 1;
                        var isFirst = true;

                        foreach (var item in itemsGroup)
                        {
                            var itm = ValidationResultToFLKItem(item);
                            itm.IsGroupVisible = isGroup && isFirst;
                            itm.IsVisible = isFirst;
                            itm.GroupItemsCount = itemsCount - 1;
                            resultItems.Add(itm);

                            isFirst = false;
                        }
                    }


                // Sorts descending by the ImportanceLevel enum value, then by Code, then by goods
                // number.
                Items = resultItems.OrderByDescending(x => x.ImportanceLevel).ThenBy(x => x.Code).ThenBy(x => x.GoodsNumber).ToList();

                // RunCloudFLK is called only from window_Loaded, where IsWindowExpanded is still
                // false here, so every item, hidden ones included, receives a number.
                UpdateOrderNumber();

                // The expanded list reads this view, which groups items under their
                // ImportanceName.
                ViewSource = new CollectionViewSource { Source = Items };
                ViewSource.GroupDescriptions.Add(new PropertyGroupDescription(nameof(FLKItem.ImportanceName)));

                IsWindowExpanded = true;
                // Every property derived from Items has to be raised here because the list
                // reference was swapped.
                OnPropertyChanged(nameof(Items));
                OnPropertyChanged(nameof(ErrorCount));
                OnPropertyChanged(nameof(WarningCount));
                OnPropertyChanged(nameof(AttentionCount));
                OnPropertyChanged(nameof(ItemsCount));
                OnPropertyChanged(nameof(Summary2));
                OnPropertyChanged(nameof(ViewSource));
                OnPropertyChanged(nameof(DeclarationNumber));
                OnPropertyChanged(nameof(IsAnyItems));
                OnPropertyChanged(nameof(IsWindowExpanded));

                if (IsAnyItems)
                    ShowCloudFLKResult();
                else
                    ShowCloudFLKCompleate();
            }
            catch (Exception exception)
            {
                GTDService.Logger.GetLogger().LogException(exception);
                MessageBox.Show(this, exception.GetLastExceptionMessage(), "Ошибка",  MessageBoxButton.OK, MessageBoxImage.Hand);
                Close();
            }
            finally
            {
                IsWindowExpanded = true;
                OnPropertyChanged(nameof(IsWindowExpanded));

                CurrentItem = Items?.FirstOrDefault();
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread. The DoEvents calls between steps let the progress
        /// view render and input be processed while the engines work.
        /// </summary>
        private void RunLocalFLK()
        {
            try
            {
                ShowProgress("Поиск несоответствий в ДТ");

                DoEvents();

                Metrics.Inc("dt_inner_flk");

                // Enables the local checks before running the engines, unlike the cloud run, which
                // disables them.
                LocalFLKConfig.EnableAll();

                var elFunctionResults = AppData.ELFLK.Exec(1, _xmlValue);

                DoEvents();

                var flkResults = AppData.FLK.GetFunction(0).Exec(_gtd);

                DoEvents();

                var resultItems = new List<FLKItem>();



                if (elFunctionResults != null)
                {
                    for (var index = 0; index < elFunctionResults.Count; index++)
                    {
                        var elem = elFunctionResults[index];
                        var item = ElCopyResultToFLKItem(elem);
                        resultItems.Add(item);
                    }

                    DoEvents();
                }

                if (flkResults != null)
                {
                    for (var index = 0; index < flkResults.Count; index++)
                    {
                        var elem = flkResults[index];
                        // Unlike the cloud run, no Code is assigned here, so these items keep
                        // whatever Code the mapping leaves.
                        var item = ProgramFLKToFLKItem(elem);
                        resultItems.Add(item);
                    }

                    DoEvents();
                }

                Items = resultItems.OrderByDescending(x => x.ImportanceLevel).ThenBy(x => x.Code).ThenBy(x => x.GoodsNumber).ToList();

                UpdateOrderNumber();

                DoEvents();

                IsWindowExpanded = true;
                OnPropertyChanged(nameof(Items));
                OnPropertyChanged(nameof(ErrorCount));
                OnPropertyChanged(nameof(WarningCount));
                OnPropertyChanged(nameof(AttentionCount));
                OnPropertyChanged(nameof(ItemsCount));
                OnPropertyChanged(nameof(Summary2));
                OnPropertyChanged(nameof(ViewSource));
                OnPropertyChanged(nameof(DeclarationNumber));
                OnPropertyChanged(nameof(IsAnyItems));
                OnPropertyChanged(nameof(IsWindowExpanded));

                DoEvents();

                // A non-empty result is shown in a newly built grid rather than in the ViewSource
                // list.
                if (IsAnyItems)
                    ShowLocalFLKResult();
                else
                    ShowLocalFLKCompleate();

                IsLocalFLK = true;
            }
            catch (Exception exception)
            {
                GTDService.Logger.GetLogger().LogException(exception);
                MessageBox.Show(this, exception.GetLastExceptionMessage(), "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                Close();
            }
        }

        /// <summary>
        /// EL results are always visible and never show group buttons, since grouping applies only
        /// to cloud results.
        /// </summary>
        private FLKItem ElCopyResultToFLKItem(ELFunctionResult elFunctionResult)
        {
            var item = new FLKItem
            {
                Code = elFunctionResult.Code,
                ImportanceLevel = ElCriticalLevelToImportance(elFunctionResult.CriticalLevel),
                Message = elFunctionResult.Message,
                GoodsNumber = elFunctionResult.GoodyNum,
                Box = elFunctionResult.Box,
                IsVisible = true,
                IsGroupVisible = false,
                IsHideGroupVisible = false,
            };

            return item;
        }
        
        /// <summary>
        /// Copies no Code and no Url, so these items have no help link to open.
        /// </summary>
        private FLKItem ProgramFLKToFLKItem(FLKResult flkResult)
        {
            var item = new FLKItem
            {
                ImportanceLevel = FLKStatusToImportance(flkResult.Status),
                Message = flkResult.Description,
                GoodsNumber = flkResult.GoodyIndex,
                Box = flkResult.Box,
                IsVisible = true,
                IsGroupVisible = false,
                IsHideGroupVisible = false,
            };

            return item;
        }

        /// <summary>
        /// The only mapping that carries Url and UrlTitle; the caller sets visibility and group
        /// fields afterwards.
        /// </summary>
        private FLKItem ValidationResultToFLKItem(ValidationResult validationResult)
        {
            var item = new FLKItem
            {
                Code = validationResult.Code,
                ImportanceLevel = validationResult.ImportanceLevel,
                Message = validationResult.Message,
                GoodsNumber = validationResult.GoodsNumber,
                Box = validationResult.Box,
                Url = validationResult.Url,
                UrlTitle = validationResult.UrlTitle,
            };

            return item;
        }

        /// <summary>
        /// FatalError, Error and Bug become Error, and Mistake becomes Warning. Warning, and any
        /// value not listed, become Attention.
        /// </summary>
        private ImportanceLevel ElCriticalLevelToImportance(ELCriticalLevel criticalLevel)
        {
            switch (criticalLevel)
            {
                case ELCriticalLevel.FatalError:
                case ELCriticalLevel.Error:
                case ELCriticalLevel.Bug:
                    return ImportanceLevel.Error;
                case ELCriticalLevel.Mistake:
                    return ImportanceLevel.Warning;
                case ELCriticalLevel.Warning:
                        return ImportanceLevel.Attention;
                default:
                    return ImportanceLevel.Attention;
            }
        }

        /// <summary>
        /// None maps to Warning and both Warning and Error map to Error; any other status becomes
        /// Attention.
        /// </summary>
        private ImportanceLevel FLKStatusToImportance(FLKStatus flkStatus)
        {
            switch (flkStatus)
            {
                case FLKStatus.None:
                    return ImportanceLevel.Warning;
                case FLKStatus.Warning:
                case FLKStatus.Error:
                    return ImportanceLevel.Error;
                default:
                    return ImportanceLevel.Attention;
            }
        }

        /// <summary>
        /// CallerMemberName fills in the property name when a setter calls this with no argument.
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Marks the event handled so it does not bubble to ancestor elements, then calls Visit
        /// directly; CanVisit is not consulted on this path.
        /// </summary>
        private void BorderVisit_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            var brd = (Border)sender;
            var fi = (FLKItem)brd.DataContext;
            Visit(fi);
        }

        /// <summary>
        /// Same pattern as the visit border: the bubble is stopped and the bound item is passed to
        /// Instructions.
        /// </summary>
        private void BorderInstruction_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            var brd = (Border)sender;
            var fi = (FLKItem)brd.DataContext;
            Instructions(fi);
        }

        /// <summary>
        /// Builds a read-only, non-sortable, non-groupable grid bound to the current Items, with
        /// four columns including a wrapping message column. A new grid is created on each call.
        /// </summary>
        private GridControl CreateElCopyGrid()
        {
            var grid = new GridControl {HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Top, Height = 310, Margin = new Thickness(10)};
            grid.View = new TableView
            {
                NavigationStyle = GridViewNavigationStyle.Row,
                AllowColumnFiltering = false,
                AllowFilterEditor = false,
                AllowSorting = false,
                ShowAutoFilterRow = false,
                ShowGroupPanel = false,
                AllowEditing = false,
                AllowColumnMoving = false,
                AllowMoveColumnToDropArea = false,
                AllowGrouping = false
            };
            grid.Columns.Add(new GridColumn { FieldName = nameof(FLKItem.LocalImportanceName), Header = "Критичность", Width = 110 });
            grid.Columns.Add(new GridColumn { FieldName = nameof(FLKItem.GoodsNumberStr), Header = "Товар", Width = 50 });
            grid.Columns.Add(new GridColumn { FieldName = nameof(FLKItem.Code), Header = "Код проверки", Width = 100 });
            grid.Columns.Add(new GridColumn { FieldName = nameof(FLKItem.Message), Header = "Сообщение", Width = 630, EditSettings = new TextEditSettings { TextWrapping = TextWrapping.Wrap }});

            grid.ItemsSource = Items;

            return grid;
        }

        private void ShowProgress(string text)
        {
            txtProgress.Text = text;
            HideAllViews();
            viewProgress.Visibility = Visibility.Visible;
        }

        private void ShowCloudFLKCompleate()
        {
            txtCompleateWithoutError.Text = "Проверка ФЛК завершена";
            HideAllViews();
            viewCompleate.Visibility = Visibility.Visible;
        }

        private void ShowLocalFLKCompleate()
        {
            txtCompleateWithoutError.Text = "Локальный ФЛК выполнен";
            HideAllViews();
            viewCompleate.Visibility = Visibility.Visible;
        }

        private void ShowCloudFLKUnavailable()
        {
            HideAllViews();
            viewCloudFLKUnavailable.Visibility = Visibility.Visible;
        }

        private void ShowCloudFLKResult()
        {
            HideAllViews();
            viewCloudFLKResult.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Adds a newly built grid to gridLocalFLKResult each time it is called.
        /// </summary>
        private void ShowLocalFLKResult()
        {
            HideAllViews();
            viewLocalFLKResult.Visibility = Visibility.Visible;

            var grid = CreateElCopyGrid();

            gridLocalFLKResult.Children.Add(grid);
        }

        private void ShowCollapsedCloudResult()
        {
            HideAllViews();
            viewCollapsedCloudResult.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Collapses all six views, so that each Show* caller leaves exactly one visible.
        /// </summary>
        private void HideAllViews()
        {
            viewProgress.Visibility = Visibility.Collapsed;
            viewCompleate.Visibility = Visibility.Collapsed;
            viewCloudFLKResult.Visibility = Visibility.Collapsed;
            viewCloudFLKUnavailable.Visibility = Visibility.Collapsed;
            viewLocalFLKResult.Visibility = Visibility.Collapsed;
            viewCollapsedCloudResult.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Pushes a nested dispatcher frame and queues ExitFrames at Background priority. The frame
        /// ends only after higher-priority work, such as rendering and input, has been processed.
        /// </summary>
        private void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Setting Continue to false makes the PushFrame call in DoEvents return.
        /// </summary>
        private object ExitFrames(object f)
        {
            ((DispatcherFrame)f).Continue = false;

            return null;
        }
    }
}
