/*
 * Runs a fixed sequence of SQL Server maintenance stages against the application database and
 * tempdb, and reports disk and memory use before and after. The window builds its stage list
 * lazily, binds it to a grid, and on load measures file sizes, server RAM and edition. Starting a
 * run executes each enabled stage on a worker task in order and refreshes the measurements after
 * each stage. A cancellation token lets the user stop between stages; the current stage is then
 * aborted or waited out, and the remaining stages are disabled. The final stage states are folded
 * into one summary result, shown together with the freed space.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using BrokerDataClasses;
using static BrokerDataClasses.Service.GTDService;
using CommonControl;
using CommonLib;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;

namespace Broker
{
    public partial class DatabaseOptimizationWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Summary outcome of a run; each member's Description text is what the completion message
        /// box shows, via EnumHelper.GetEnumDescription.
        /// </summary>
        public enum OptimizationCompletedResult
        {
            [System.ComponentModel.Description("Оптимизация была выполнена успешно.")]
            AllSuccess,
            [System.ComponentModel.Description("Оптимизация была отменена.")]
            AllCanceled,
            [System.ComponentModel.Description("Оптимизация завершилась неудачно.")]
            AllFailed,
            [System.ComponentModel.Description("Оптимизация завершилась с ошибками.")]
            SomeFailed,
            [System.ComponentModel.Description("Оптимизация частично выполнена.")]
            SomeCanceled,
            [System.ComponentModel.Description("Оптимизация завершена.")]
            Other
        }

        /// <summary>
        /// Created fresh for each run inside a using block, so after a run it stays assigned but
        /// disposed; it is null only before the first run.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private bool isBusy;
        private bool isInitialized;
        /// <summary>
        /// Backing list for Stages, filled once on first access.
        /// </summary>
        private List<OptimizationStage> stages;

        /// <summary>
        /// Sizes in megabytes of the log and data files of the application database and tempdb,
        /// summed by VolumeConsumption.
        /// </summary>
        private double volumeDbLdf;
        private double volumeTempdbLdf;
        private double volumeDbMdf;
        private double volumeTempdbMdf;
        private double memoryConsumption;
        /// <summary>
        /// Deltas start as NaN so no number is reported until a measurement has been compared with
        /// an earlier one.
        /// </summary>
        private double memoryConsumptionDelta = double.NaN;
        private double volumeConsumptionDelta = double.NaN;
        private string edition = string.Empty;

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy == value) { return; }
                isBusy = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Built on first read and then reused, so stage objects, their states and their event
        /// subscriptions survive across runs; stages run in this list order, and only those built
        /// with allowAborting true can be interrupted mid-command.
        /// </summary>
        public List<OptimizationStage> Stages
        {
            get => stages ??
                   (stages = new List<OptimizationStage>(5)
                   {
                       new OptimizationStage(
                           "Дефрагментация индексов",
                           new SqlCommandHelper(CommandType.StoredProcedure, "pDBIndexDefrag"),
                           allowAborting: true,
                           initialState: StageState.Unprocessed),

                       new OptimizationStage(
                           "Переиндексация таблиц",
                           new SqlCommandHelper(CommandType.StoredProcedure, "pDBReindex"),
                           allowAborting: false,
                           initialState: StageState.Unprocessed),

                       new OptimizationStage(
                           "Обновление статистики таблиц",
                           new SqlCommandHelper(CommandType.StoredProcedure, "pDBUpdateStatistics"),
                           allowAborting: true,
                           initialState: StageState.Unprocessed),

                       new OptimizationStage(
                           "Очистка логов базы D-Sector TS",
                           new SqlCommandHelper(CommandType.Text, DbOptimizationContext.clearDbLdfStage),
                           allowAborting: false,
                           initialState: StageState.Unprocessed),

                       new OptimizationStage(
                           "Очистка логов базы tempdb",
                           new SqlCommandHelper(CommandType.Text, DbOptimizationContext.clearTempdbLdfStage),
                           allowAborting: false,
                           initialState: StageState.Unprocessed)
                   });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public DatabaseOptimizationWindow()
        {
            InitializeComponent();

            // The window is its own binding source for IsBusy, the volume and memory figures and
            // Edition.
            DataContext = this;

            if (isInitialized) { return; }
            // The first measurements are deferred to Loaded because they touch grid controls; the
            // isInitialized guard keeps a repeated Loaded from subscribing to the stages twice.
            Loaded += async (e1, a1) =>
            {
                if (isInitialized) { return; }
                foreach (var s in Stages)
                {
                    // Any change inside a stage is re-raised as a change of Stages so bindings on
                    // the window see it.
                    s.PropertyChanged += (s2, e2) =>
                    {
                        OnPropertyChanged("Stages");
                    };
                }

                gridOptimizationStages.ItemsSource = Stages;
                // Clears the focus so no stage looks selected before a run.
                gridOptimizationStages.View.FocusedRow = null;
                // Measures without a delta, since there is no earlier figure to compare against.
                await UpdateVolumeConsumption(false);
                UpdateRamConsumption(false);
                Edition = DbOptimizationContext.GetServerEdition();
                isInitialized = true;
            };

            Closing += DatabaseOptimizationWindow_Closing;
        }

        public double VolumeDbLdf
        {
            get => volumeDbLdf;
            set
            {
                volumeDbLdf = value;
                OnPropertyChanged();
            }
        }

        public double VolumeTempdbLdf
        {
            get => volumeTempdbLdf;
            set
            {
                volumeTempdbLdf = value;
                OnPropertyChanged();
            }
        }

        public double VolumeDbMdf
        {
            get => volumeDbMdf;
            set
            {
                volumeDbMdf = value;
                OnPropertyChanged();
            }
        }

        public double VolumeTempdbMdf
        {
            get => volumeTempdbMdf;
            set
            {
                volumeTempdbMdf = value;
                OnPropertyChanged();
            }
        }

        public double MemoryConsumption
        {
            get => memoryConsumption;
            set
            {
                memoryConsumption = value;
                OnPropertyChanged();
            }
        }

        public double MemoryConsumptionDelta
        {
            get => memoryConsumptionDelta;
            set
            {
                memoryConsumptionDelta = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Total megabytes of all four files; the difference of this sum between two readings gives
        /// VolumeConsumptionDelta and the freed-space figure.
        /// </summary>
        private double VolumeConsumption => VolumeDbLdf + VolumeTempdbLdf + VolumeDbMdf + VolumeTempdbMdf;

        public double VolumeConsumptionDelta
        {
            get => volumeConsumptionDelta;
            set
            {
                volumeConsumptionDelta = value;
                OnPropertyChanged();
            }
        }

        public string Edition
        {
            get => edition;
            set
            {
                edition = value;
                OnPropertyChanged();
            }
        }

        #region DB methods

        /// <summary>
        /// Runs the stages on a thread-pool task. Stages with IsStateEnabled false are skipped, so
        /// stages that succeeded or failed in an earlier run are not repeated. The focused grid row
        /// is set through the dispatcher because this code is off the UI thread.
        /// </summary>
        private Task DbOptimizeLoop()
        {
            return Task.Run(async () =>
            {
                foreach (var s in Stages)
                {
                    if (!s.IsStateEnabled) { continue; }

                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        viewOptimizationStages.FocusedRow = s;
                    }));

                    // A failure is logged and kept on the stage for the error window instead of
                    // ending the loop, so later stages still run.
                    try { s.ExecuteNonQuery(); }
                    catch (Exception ex)
                    {
                        Logger.GetLogger().LogText("exception: stage " + s.Description);
                        Logger.GetLogger().LogException(ex);
                        s.Exception = ex;
                    }
                    // Cancellation is only seen between stages: the current command finishes
                    // first, and the loop then stops without measuring.
                    if (cancellationTokenSource?.IsCancellationRequested ?? default) { break; }
                    if (s.State == StageState.Success)
                    {
                        // After a success the file sizes are re-read and the change is stored on
                        // the stage, e.g. 1200 MB before and 1150 MB after gives -50.
                        await UpdateVolumeConsumption(true);
                        s.SizeDifference = VolumeConsumptionDelta;
                    }
                    // Memory is re-read after a success or after a cancellation detected inside
                    // the stage, but not after a failure.
                    if (s.State != StageState.Failure) { UpdateRamConsumption(true); }
                    // Disabling a succeeded stage keeps its Success state, because the
                    // IsStateEnabled setter only turns non-success states into Canceled.
                    if (s.State == StageState.Success) { s.IsStateEnabled = false; }
                }
            });
        }

        /// <summary>
        /// Races the stage loop against a task that is canceled when the token fires. The outer
        /// await yields whichever task finishes first, and the inner await surfaces its outcome.
        /// Cancellation therefore raises TaskCanceledException at once, while the loop task keeps
        /// running until its next check of the token.
        /// </summary>
        private async Task DbOptimizationCancellable(CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<OptimizationCompletedResult>();
            cancellationToken.Register(() => tcs.TrySetCanceled());
            await await Task.WhenAny(
                DbOptimizeLoop(),
                tcs.Task);
        }

        /// <summary>
        /// Handles the stages after cancellation. An abortable stage in progress has its command
        /// canceled, and a non-abortable one is waited for after a warning. Unprocessed stages are
        /// disabled, which marks them Canceled.
        /// </summary>
        private Task DbOptimizationCancelStages()
        {
            return Task.Run(async () =>
            {
                foreach (var s in Stages)
                {
                    if (s.State == StageState.InProgress)
                    {
                        if (s.AllowAborting)
                        {
                            s.Cancel();
                            s.IsStateEnabled = false;
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                DXMessageBox.Show(
                                    this,
                                    "Текущая выполняемая стадия не может быть отменена и будет выполнена.",
                                    "Внимание!",
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                            }));

                            // Polls every 250 ms until Execute moves the stage out of InProgress
                            // on success, cancellation or failure.
                            while (s.State == StageState.InProgress) { await Task.Delay(250).ConfigureAwait(false); }
                            s.IsStateEnabled = false;
                        }
                    }
                    else if (s.State == StageState.Unprocessed) { s.IsStateEnabled = false; }
                }
            });
        }

        /// <summary>
        /// Owns the token source for one run. The finally block runs whether the loop finishes or
        /// is canceled, so the focus is cleared and the result is computed before the source is
        /// disposed.
        /// </summary>
        private async Task<OptimizationCompletedResult> DbOptimization()
        {
            OptimizationCompletedResult res = default;
            using (cancellationTokenSource = new CancellationTokenSource())
            {
                try
                {
                    await DbOptimizationCancellable(cancellationTokenSource.Token);
                }
                catch (TaskCanceledException)
                {
                    await DbOptimizationCancelStages();
                }
                finally
                {
                    gridOptimizationStages.View.FocusedRow = null;
                    res = DbOptimizationGetResult();
                }
            }
            return await Task.FromResult(res);
        }

        /// <summary>
        /// Checks run in order, and the first match wins. For states Success, Success, Canceled,
        /// Canceled, Canceled the three All checks fail, no stage failed and one was canceled,
        /// giving SomeCanceled. A mix of Success, Failure and Canceled yields SomeFailed because
        /// that check comes first; only Canceled and Failure gives Other.
        /// </summary>
        private OptimizationCompletedResult DbOptimizationGetResult()
        {
            if (Stages.All(x => x.State == StageState.Success)) { return OptimizationCompletedResult.AllSuccess; }
            if (Stages.All(x => x.State == StageState.Canceled)) { return OptimizationCompletedResult.AllCanceled; }
            if (Stages.All(x => x.State == StageState.Failure)) { return OptimizationCompletedResult.AllFailed; }
            if (Stages.Any(x => x.State == StageState.Success))
            {
                if (Stages.Any(x => x.State == StageState.Failure)) { return OptimizationCompletedResult.SomeFailed; }
            }
            if (Stages.Any(x => x.State == StageState.Success))
            {
                if (Stages.Any(x => x.State == StageState.Canceled)) { return OptimizationCompletedResult.SomeCanceled; }
            }
            return OptimizationCompletedResult.Other;
        }

        /// <summary>
        /// Reads the four file sizes one after another. The previous total is taken first so that,
        /// with updateDelta, the delta compares this reading with the last one.
        /// </summary>
        private async Task UpdateVolumeConsumption(bool updateDelta)
        {
            var tempVolumeConsumption = VolumeConsumption;
            // ConfigureAwait(false) lets the following reads and property setters continue off the
            // UI thread.
            VolumeDbMdf = await DbOptimizationContext.GetDbSizeMb(AppData.Connection.Database, DbFileProperties.DbFileType.Data).ConfigureAwait(false);
            VolumeDbLdf = await DbOptimizationContext.GetDbSizeMb(AppData.Connection.Database, DbFileProperties.DbFileType.Log).ConfigureAwait(false);
            VolumeTempdbMdf = await DbOptimizationContext.GetDbSizeMb("tempdb", DbFileProperties.DbFileType.Data).ConfigureAwait(false);
            VolumeTempdbLdf = await DbOptimizationContext.GetDbSizeMb("tempdb", DbFileProperties.DbFileType.Log).ConfigureAwait(false);

            if (updateDelta) { VolumeConsumptionDelta = VolumeConsumption - tempVolumeConsumption; }
        }

        /// <summary>
        /// Runs entirely on the UI thread via the dispatcher because it changes the visibility of
        /// tbRamTextError.
        /// </summary>
        private void UpdateRamConsumption(bool updateDelta)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                var tempMemoryConsumption = MemoryConsumption;
                // The error text is hidden first and shown again only if this reading fails.
                tbRamTextError.Visibility = Visibility.Collapsed;
                // SQL error number 300, which is logged as a missing VIEW SERVER STATE permission,
                // and any other failure leave the previous MemoryConsumption in place and show the
                // error text; the delta is then computed from the unchanged value, giving 0.
                try { MemoryConsumption = DbOptimizationContext.GetSqlServerRamConsumption(); }
                catch (SqlException ex) when (ex.Number == 300)
                {
                    Logger.GetLogger().LogText("Нет разрешения VIEW SERVER (PERFORMANCE) STATE.");
                    Logger.GetLogger().LogException(ex);
                    tbRamTextError.Visibility = Visibility.Visible;
                }
                catch (Exception ex)
                {
                    Logger.GetLogger().LogException(ex);
                    tbRamTextError.Visibility = Visibility.Visible;
                }
                if (updateDelta) { MemoryConsumptionDelta = MemoryConsumption - tempMemoryConsumption; }
            }));
        }

        #endregion DB methods

        #region events

        /// <summary>
        /// Clears per-stage results, runs the enabled stages and reports the summary. Freed space
        /// is shown only when the total shrank: 1200 MB before and 1150 MB after gives a difference
        /// of -50, so the message adds 50 Mb, while growth adds nothing.
        /// </summary>
        private async void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Get volume consumption.
                var volumeBefore = VolumeConsumption;

                // Reset exceptions and size difference cells.
                foreach (var s in Stages)
                {
                    if (s.Exception != null) { s.Exception = null; }
                    // SizeDifference starts as NaN, and NaN != 0 is true, so such cells are reset
                    // to 0 as well.
                    if (s.SizeDifference != 0) { s.SizeDifference = 0; }
                }

                // Execute.
                IsBusy = true;
                var res = await DbOptimization();
                IsBusy = false;

                // Process result.
                var volumeAfter = VolumeConsumption;
                var volumeDifference = volumeAfter - volumeBefore;
                DXMessageBox.Show(
                    this,
                    EnumHelper.GetEnumDescription(res) +
                    (-volumeDifference > 0 ? $"\r\nОчищено дискового пространства: '{Math.Round(Math.Abs(volumeDifference), 0)} Mb'." : string.Empty),
                    "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch
            {
                // Resets the busy flag so the Closing handler no longer refuses to close before
                // the exception continues.
                IsBusy = false;
                throw;
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel does nothing unless a run or refresh is in progress.
            if (!IsBusy) { return; }
            // Null means no optimization has started yet, for instance while only a refresh is
            // busy.
            if (cancellationTokenSource is null)
            {
                DXMessageBox.Show(
                    this,
                    "Данная операция не может быть отменена.",
                    "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if (cancellationTokenSource?.IsCancellationRequested ?? default)
            {
                DXMessageBox.Show(
                    this,
                    "Отмена уже запущена. Пожалуйста, подождите.",
                    "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                if (DXMessageBox.Show(
                    this,
                    "Вы действительно хотите отменить оптимизацию?",
                    "Внимание!",
                    MessageBoxButton.YesNo, MessageBoxImage.Question)
                    == MessageBoxResult.No) { return; }

                // Checked again because the run may have ended while the confirmation was open.
                if (!IsBusy) { return; }
                // The source may already be disposed: a finished run's using block ends before
                // IsBusy is reset, and a later refresh also sets IsBusy; that exception is
                // ignored.
                try { cancellationTokenSource.Cancel(); }
                catch (ObjectDisposedException) { }
            }
        }

        private void bShowTip_Click(object sender, RoutedEventArgs e)
        {
            var tipWindow = new DbOptimizationTipWindow { Owner = this };
            tipWindow.Show();
        }

        /// <summary>
        /// Refreshes figures on demand; the memory delta is reported against the previous reading,
        /// while the volume delta keeps its last value.
        /// </summary>
        private async void bUpdate_Click(object sender, RoutedEventArgs e)
        {
            IsBusy = true;
            try
            {
                await UpdateVolumeConsumption(false);
                UpdateRamConsumption(true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Clicking a State cell opens the error window for a stage that failed or has a stored
        /// exception.
        /// </summary>
        private void viewOptimizationStages_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = viewOptimizationStages.CalcHitInfo(e.OriginalSource as DependencyObject);
            if (hitInfo is null) { return; }
            if (hitInfo.InRowCell &&
                string.Equals(hitInfo.Column.FieldName, nameof(OptimizationStage.State), StringComparison.OrdinalIgnoreCase))
            {
                var s = gridOptimizationStages.GetRow(hitInfo.RowHandle) as OptimizationStage;
                if (s.State == StageState.Failure || s.Exception != null)
                {
                    SendErrorWindow.ShowError("Произошла ошибка", s.Exception, WindowHelper.GetWindow(this));
                }
            }
        }
        /// <summary>
        /// Closing is refused while IsBusy is set, so the window cannot be closed during a run or
        /// refresh.
        /// </summary>
        private void DatabaseOptimizationWindow_Closing(object sender, CancelEventArgs e)
        {
            if (IsBusy)
            {
                DXMessageBox.Show(
                    "Дождитесь окончания оптимизации или отмените ее",
                    "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                e.Cancel = true;
            }
        }
        #endregion events
    }

    /// <summary>
    /// One maintenance step: a description, a command and a state that the grid displays. The state
    /// and the enabled flag are written by the worker and cancellation tasks and read on the UI
    /// thread, hence volatile.
    /// </summary>
    public sealed class OptimizationStage : INotifyPropertyChanged
    {
        public string Description { get; set; }
        public bool AllowAborting { get; set; }

        private volatile bool isStateEnabled = true;
        private volatile StageState stageState;

        /// <summary>
        /// NaN until a successful run stores a measured change.
        /// </summary>
        private double sizeDifference = double.NaN;
        private readonly SqlCommandHelper commandWrapper;

        public StageState State
        {
            get => stageState;
            set
            {
                if (stageState == value) { return; }
                stageState = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Enabling resets the stage to Unprocessed; disabling marks it Canceled unless it already
        /// succeeded, so a succeeded stage keeps its result.
        /// </summary>
        public bool IsStateEnabled
        {
            get => isStateEnabled;
            set
            {
                if (isStateEnabled == value) { return; }
                isStateEnabled = value;
                if (isStateEnabled) { State = StageState.Unprocessed; }
                else if (State != StageState.Success) { State = StageState.Canceled; }
                OnPropertyChanged();
            }
        }

        public double SizeDifference
        {
            get => sizeDifference;
            set
            {
                if (sizeDifference == value) { return; }
                sizeDifference = value;
                OnPropertyChanged();
            }
        }

        public Exception Exception { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public OptimizationStage(string description,
            SqlCommandHelper commandWrapper,
            bool allowAborting = true,
            StageState initialState = StageState.Unprocessed)
        {
            Description = description;
            AllowAborting = allowAborting;
            this.stageState = initialState;
            this.commandWrapper = commandWrapper;
        }

        /// <summary>
        /// Marks the stage InProgress, runs the command and maps the outcome to a state. A command
        /// stopped by cancellation, recognised by its error code and a message containing cancel or
        /// отменена, becomes Canceled and returns default without throwing.
        /// </summary>
        public TSource Execute<TSource>()
        {
            TSource res = default;
            State = StageState.InProgress;
            try
            {
                res = commandWrapper.Execute<TSource>();
                State = StageState.Success;
            }
            catch (SqlException ex) when (ex.ErrorCode == -2146232060 &&
                                          (ex.Message.IndexOf("cancel", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                           ex.Message.IndexOf("отменена", StringComparison.OrdinalIgnoreCase) >= 0))
            {
                State = StageState.Canceled;
            }
            catch
            {
                // Order matters: disabling first sets Canceled, and only then is the state
                // overwritten with Failure; in the reverse order the failure would show as
                // Canceled.
                IsStateEnabled = false;
                State = StageState.Failure;
                throw;
            }
            return res;
        }

        public void ExecuteNonQuery()
        {
            this.Execute<object>();
        }

        /// <summary>
        /// Called from the cancellation task while Execute is still running on the worker task.
        /// </summary>
        public void Cancel()
        {
            commandWrapper.Cancel();
        }
    }
}
