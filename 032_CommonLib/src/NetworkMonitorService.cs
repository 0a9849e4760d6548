/*
 * Watches network changes and, once they settle, checks whether the SQL server from the current
 * connection string can be reached. If it cannot, it shows CloudDbNetworkUpdatingWindow over the
 * topmost app window, or runs the network update directly when no such window is found. Start and
 * Stop subscribe to and unsubscribe from the NetworkChange events. The instance is created on
 * first access to Instance.
 */
using Sector.Account;
using Sector.Core.Models;
using System;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;

namespace CommonLib
{
    internal class NetworkMonitorService
    {
        private static NetworkMonitorService _instance;

        public static NetworkMonitorService Instance
        {
            get { return _instance ?? (_instance = new NetworkMonitorService()); }
        }

        public void Start()
        {
            NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
        }

        public void Stop()
        {
            NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
            NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
        }

        private readonly SemaphoreSlim _sem = new SemaphoreSlim(1, 1);
        private Timer _debounceTimer;
        private bool _isUpdating;

        /// <summary>
        /// Only the network becoming available triggers a check; losing it is ignored.
        /// </summary>
        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (e.IsAvailable)
            {
                OnNetworkChangedDebounce();
            }
        }


        private void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            OnNetworkChangedDebounce();
        }

        /// <summary>
        /// Events may arrive on different threads, and the semaphore serializes replacing the
        /// timer. Each event discards the pending one-shot timer, so events at 0, 300 and 600 ms
        /// give a single check at 1350 ms.
        /// </summary>
        private void OnNetworkChangedDebounce()
        {
            try
            {
                _sem.Wait();

                if (_debounceTimer != null)
                {
                    _debounceTimer.Dispose();
                }

                _debounceTimer = new Timer(state => HandleNetworkChanged(), null, 750, Timeout.Infinite);
            }
            finally
            {
                _sem.Release();
            }
        }

        /// <summary>
        /// Dispatcher.Invoke waits until the dialog closes, so _isUpdating stays set for the whole
        /// dialog. Checks that fire meanwhile return at once.
        /// </summary>
        private void HandleNetworkChanged()
        {
            if (_isUpdating)
            {
                return;
            }

            _isUpdating = true;

            try
            {
                var csb = new SqlConnectionStringBuilder(Sector.Core.MSSQLUtils.ConnectionString);

                // If the server answers, nothing is shown.
                if (Sector.Core.MSSQLUtils.IsRemoteServerAccessible(csb.DataSource, 250))
                {
                    return;
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    var window = WindowHelper.GetTopmostAppWindow();

                    if (window == null)
                    {
                        try
                        {
                            Uitls.EnsureCloudDbNewtworkAccessible(BrokerDataClasses.AppData.ActiveKey.Key.Workplace);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        var dlg = new CloudDbNetworkUpdatingWindow();
                        dlg.Owner = window;

                        dlg.ShowDialog();
                    }
                });
            }
            catch (Exception)
            {
            }
            finally
            {
                _isUpdating = false;
            }
        }
    }
}
