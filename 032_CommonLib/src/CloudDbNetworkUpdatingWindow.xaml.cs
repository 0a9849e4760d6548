/*
 * Shows the progress of a check that the cloud database network is reachable for the active key's
 * workplace, and closes itself with a true dialog result once the check passes. Loading and the
 * retry button both run the same sequence, which moves CurrentState from Loading to Success or
 * Error. The bound view follows these changes through PropertyChanged because DataContext is the
 * window itself. On success the window stays open for five seconds before handing focus back to
 * its owner.
 */
using BrokerDataClasses;
using System;
using System.ComponentModel;
using System.Windows;

namespace CommonLib
{
    public partial class CloudDbNetworkUpdatingWindow : Window, INotifyPropertyChanged
    {
        private CloudDbNetworkWindowState _currentState;
        /// <summary>
        /// Set once the window has closed, so a success path still waiting in its delay does not
        /// act on a closed window.
        /// </summary>
        private bool _isClosed;

        protected override void OnClosed(EventArgs e)
        {
            _isClosed = true;
            base.OnClosed(e);
        }

        public CloudDbNetworkUpdatingWindow()
        {
            InitializeComponent();
            DataContext = this;
        }

        public CloudDbNetworkWindowState CurrentState
        {
            get { return _currentState; }
            set
            {
                // Raises PropertyChanged only on a real change, so setting Loading again on a
                // retry does not notify.
                if (_currentState != value)
                {
                    _currentState = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentState)));
                }
            }
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            await RunAsync();
        }

        private async void OnRetryClick(object sender, RoutedEventArgs e)
        {
            await RunAsync();
        }

        private async System.Threading.Tasks.Task RunAsync()
        {
            CurrentState = CloudDbNetworkWindowState.Loading;

            bool isSuccess = false;
            try
            {
                await System.Threading.Tasks.Task.Delay(500);

                // The check runs on a pool thread so the dispatcher can keep drawing the Loading
                // state. Any exception inside is turned into false, so only an Ok state counts as
                // success.
                var result = await System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        return Sector.Account.Uitls.EnsureCloudDbNewtworkAccessible(AppData.ActiveKey.Key.Workplace) == Sector.Account.Clients.Commands.CloudDbNetworkAccessibleState.Ok;
                    }
                    catch
                    {
                        return false;
                    }
                });

                if (result)
                {
                    isSuccess = true;
                }
            }
            catch
            {
                isSuccess = false;
            }

            if (isSuccess)
            {
                CurrentState = CloudDbNetworkWindowState.Success;
                // Keeps the success state visible for five seconds; the user may close the window
                // meanwhile, which is why _isClosed is checked next.
                await System.Threading.Tasks.Task.Delay(5000);
                if (_isClosed)
                {
                    return;
                }

                if (Owner != null)
                {
                    Owner.Activate();
                    Owner.Focus();
                }

                DialogResult = true;
                Close();
            }
            else
            {
                CurrentState = CloudDbNetworkWindowState.Error;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
