/*
 * Progress window that shares a declaration, a transit document or an act through ShareService and
 * reports the outcome. The caller picks the item with one of the Share methods before showing the
 * window. Window_Loaded then runs Run, which checks _gtd, then _transit, then _act, and shares the
 * first one that is set. ShareService progress updates the bar and status text while the
 * dispatcher is pumped, and the service's sync events are re-raised with this window as sender. On
 * success the completion view appears and a timer closes the window five seconds later; failures
 * are logged and mapped to a network, service or general error view.
 */
using Broker.Services;
using BrokerDataClasses;
using BrokerDataClasses.CashBlock;
using BrokerDataClasses.DocCloud;
using BrokerDataClasses.DocSync;
using BrokerDataClasses.Service;
using BrokerDataClasses.Transit;
using Core;
using RepoLibrary;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Broker
{
    public partial class ShareWindow : Window
    {
        /// <summary>
        /// Created in the constructor with a DeclarationSyncService that is given this window, and
        /// subscribed once for the window's lifetime.
        /// </summary>
        private readonly ShareService _shareService;

        private BrokerDataClasses.GTD _gtd;
        private DeclarationSyncContext _syncContext;

        private TD _transit;
        private PrintDocument _printDocument;

        private ActDoc _act;

        /// <summary>
        /// Non-empty only after ShareGTDToBuh. It selects the accountant sharing path and the
        /// immediate close on success.
        /// </summary>
        private string _buhEmail;

        /// <summary>
        /// Held in a field so the one-shot close timer stays referenced until it fires.
        /// </summary>
        private Timer _timer;

        public event EventHandler SyncBegan;
        public event ErrorEventHandler SyncFailed;
        public event EventHandler SyncCompleted;

        public ShareWindow()
        {
            InitializeComponent();

            _shareService = new ShareService(new DeclarationSyncService(this));
            _shareService.StateChanged += _shareService_StateChanged;
            _shareService.SyncBegan += _shareService_SyncBegan;
            _shareService.SyncCompleted += _shareService_SyncCompleted;
            _shareService.SyncFailed += _shareService_SyncFailed;
        }

        public void ShareGTD(BrokerDataClasses.GTD gtd, DeclarationSyncContext syncContext)
        {
            _gtd = gtd;
            _syncContext = syncContext;
        }

        /// <summary>
        /// Same as ShareGTD plus the accountant email. A null or empty email makes Run fall back to
        /// plain sharing.
        /// </summary>
        public void ShareGTDToBuh(BrokerDataClasses.GTD gtd, DeclarationSyncContext syncContext, string buhEmail)
        {
            _gtd = gtd;
            _syncContext = syncContext;
            _buhEmail = buhEmail;
        }

        public void ShareTransit(TD transit, PrintDocument printDocument)
        {
            _transit = transit;
            _printDocument = printDocument;
        }

        public void ShareAct(ActDoc act)
        {
            _act = act;
        }

        private void _shareService_StateChanged(object sender, EventArgs e)
        {
            // Each update is followed by pumping the dispatcher, so the new value and text are
            // rendered while sharing is still in progress.
            DoEvents();
            progressBar.Value = _shareService.PercentCompleted;
            DoEvents();
            txtAction.Text = _shareService.State;
            DoEvents();
            DoEvents();
            DoEvents();
        }

        private void _shareService_SyncBegan(object sender, EventArgs e)
        {
            SyncBegan?.Invoke(this, e);
        }

        private void _shareService_SyncCompleted(object sender, EventArgs e)
        {
            SyncCompleted?.Invoke(this, e);
        }

        private void _shareService_SyncFailed(object sender, ErrorEventArgs e)
        {
            SyncFailed?.Invoke(this, e);
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            await Run();
        }

        private async Task Run()
        {
            string errorMessage = null;

            try
            {
                // Only one item is shared: a declaration takes precedence over a transit document,
                // which takes precedence over an act. If none is set, nothing is sent and the
                // completion view still appears.
                if (_gtd != null)
                {
                    if (string.IsNullOrEmpty(_buhEmail))
                    {
                        await _shareService.ShareGTD(_gtd, _syncContext);
                    }
                    else
                    {
                        await _shareService.ShareGTDToBuh(_gtd, _syncContext, _buhEmail);
                    }
                    txtCompleate.Text = "Продолжите отправку ДТ в окне интернет-браузера";
                }
                else if (_transit != null)
                {
                    await _shareService.ShareTransit(_transit, _printDocument);
                    txtCompleate.Text = "Продолжите отправку ТД в окне интернет-браузера";
                }
                else if (_act != null)
                {
                    await _shareService.ShareAct(_act);
                    CashBlockMetricsService.Action("send", "share");
                    txtCompleate.Text = "Продолжите отправку акта в окне интернет-браузера";
                }

                viewProgress.Visibility = Visibility.Collapsed;
                viewCompleate.Visibility = Visibility.Visible;

                // The timer fires once after 5000 ms and never repeats. Its callback runs on a
                // thread-pool thread, so Close is marshalled to the UI dispatcher.
                _timer = new Timer((state) =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Close();
                    });
                }, null, 5000, Timeout.Infinite);
            }
            catch (InternetException ex)
            {
                // Known failure types keep the innermost exception message and show the network or
                // service panel. The final catch shows a fixed text in the general error panel.
                GTDService.Logger.GetLogger().LogException(ex);
                errorMessage = ExceptionUtils.GetLastExceptionMessage(ex);
                ShowNetworkError();  
            }
            catch (ServiceUnavailableException ex)
            {
                GTDService.Logger.GetLogger().LogException(ex);
                errorMessage = ExceptionUtils.GetLastExceptionMessage(ex);
                ShowServiceError();
            }
            catch (ServiceException ex)
            {
                GTDService.Logger.GetLogger().LogException(ex);
                errorMessage = ExceptionUtils.GetLastExceptionMessage(ex);
                ShowServiceError();
            }
            catch (ServiceBadRequestException ex)
            {
                GTDService.Logger.GetLogger().LogException(ex);
                errorMessage = ExceptionUtils.GetLastExceptionMessage(ex);
                ShowServiceError();
            }
            catch (ServiceTimeoutException ex)
            {
                GTDService.Logger.GetLogger().LogException(ex);
                errorMessage = ExceptionUtils.GetLastExceptionMessage(ex);
                ShowServiceError();
            }
            catch (OwnerConflictException ex)
            {
                GTDService.Logger.GetLogger().LogException(ex);
                errorMessage = ExceptionUtils.GetLastExceptionMessage(ex);
                ShowServiceError();
            }
            catch (Exception ex)
            {
                GTDService.Logger.GetLogger().LogException(ex);
                errorMessage = "Не удалось поделиться ДТ. Система автоматически диагностирует неудачную попытку.";
                ShowError(errorMessage);
            }

            // errorMessage stays null only when no exception was caught. In that case accountant
            // sharing closes the window at once instead of waiting for the timer.
            if (string.IsNullOrEmpty(errorMessage) && !string.IsNullOrEmpty(_buhEmail))
            {
                Close();
            }
        }

        private void ShowProgress()
        {
            viewProgress.Visibility = Visibility.Visible;
            viewNetworkError.Visibility = Visibility.Collapsed;
            viewServiceError.Visibility = Visibility.Collapsed;
            viewError.Visibility = Visibility.Collapsed;
        }

        private void ShowNetworkError()
        {
            viewProgress.Visibility = Visibility.Collapsed;
            viewNetworkError.Visibility = Visibility.Visible;
            viewServiceError.Visibility = Visibility.Collapsed;
            viewError.Visibility = Visibility.Collapsed;
        }

        private void ShowServiceError()
        {
            viewProgress.Visibility = Visibility.Collapsed;
            viewNetworkError.Visibility = Visibility.Collapsed;
            viewServiceError.Visibility = Visibility.Visible;
            viewError.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Unlike the other Show methods, this one also fills txtError with the given message.
        /// </summary>
        private void ShowError(string message)
        {
            viewProgress.Visibility = Visibility.Collapsed;
            viewNetworkError.Visibility = Visibility.Collapsed;
            viewServiceError.Visibility = Visibility.Collapsed;
            viewError.Visibility = Visibility.Visible;
            txtError.Text = message;
        }

        private void DoEvents()
        {
            // A nested frame runs until the background-priority callback clears Continue. This
            // means every queued operation of higher priority, such as layout, rendering and
            // input, is processed before DoEvents returns.
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, (DispatcherOperationCallback)ExitFrames, frame);
            Dispatcher.PushFrame(frame);
        }

        private object ExitFrames(object f)
        {
            ((DispatcherFrame)f).Continue = false;

            return null;
        }

        private void WhatsApp_Click(object sender, RoutedEventArgs e)
        {
            // Opens a fixed web address through the shell's default handler.
            Process.Start("https://api.whatsapp.com/send?phone=70000000000");
        }
    }
}
