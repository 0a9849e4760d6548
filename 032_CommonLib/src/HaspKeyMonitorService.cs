/*
 * Watches the HASP key of a local workplace while the application runs. When the key or its
 * licence service is gone, it shows HaspKeyMissingWindow modally over the app's windows. Three
 * triggers feed the same path: a 20-minute key timer, a 30-second service timer, and device-change
 * notifications from the owner window. Shared state lives in static fields guarded by SyncRoot.
 * _isShowingMissingWindow and _haspMissingWindow let only one window request proceed, and the
 * timers are paused while it is open. A false result shuts the application down; otherwise polling
 * resumes.
 */
using BrokerDataClasses;
using Sector.Account;
using STS.Info;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace CommonLib
{
    public static class HaspKeyMonitorService
    {
        private static readonly TimeSpan HaspCheckInterval = TimeSpan.FromMinutes(20);
        private static readonly TimeSpan HaspServiceCheckInterval = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan HaspDebounceDelay = TimeSpan.FromSeconds(2);
        private static readonly object SyncRoot = new object();
        private static Timer _haspKeyTimer;
        private static Timer _haspServiceTimer;
        private static DeviceChangeWatcher _haspDeviceWatcher;
        private static Window _owner;
        private static uint _haspKeyId;
        private static string _haspWorkplace;
        private static HaspKeyMissingWindow _haspMissingWindow;
        private static bool _isStarted;
        private static bool _isShowingMissingWindow;

        /// <summary>
        /// Set just before Shutdown when the user chose to exit from the missing-key window; Start
        /// clears it again.
        /// </summary>
        public static bool IsShutdownRequested { get; private set; }

        public static void Start(Window owner)
        {
            if (owner == null)
                throw new ArgumentNullException(nameof(owner));

            var key = AppData.ActiveKey?.Key;

            // Monitoring applies only to local workplaces; any other key type, or no active key,
            // stops whatever was running.
            if (key == null || key.WorkplaceType != WorkplaceType.Local)
            {
                Stop();
                return;
            }

            var haspDeviceWatcher = new DeviceChangeWatcher(OnHaspDeviceChanged, HaspDebounceDelay);

            lock (SyncRoot)
            {
                // Start may be called again; StopCore tears down a previous run so timers and
                // hooks are not doubled.
                StopCore();
                IsShutdownRequested = false;
                _owner = owner;
                _haspKeyId = key.KeyId;
                _haspWorkplace = key.Workplace;
                // The first ticks come after one full interval, not at once, and the callbacks run
                // on thread-pool threads.
                _haspKeyTimer = new Timer(state => CheckHaspKey(), null, HaspCheckInterval, HaspCheckInterval);
                _haspServiceTimer = new Timer(state => CheckHaspService(), null, HaspServiceCheckInterval, HaspServiceCheckInterval);
                _haspDeviceWatcher = haspDeviceWatcher;
                _isStarted = true;
            }

            // Attach hooks nothing if the owner has no window handle yet; in that case only the
            // timers watch the key.
            haspDeviceWatcher.Attach(owner);
        }

        public static void Stop()
        {
            lock (SyncRoot)
            {
                StopCore();
            }
        }

        private static void StopCore()
        {
            _haspDeviceWatcher?.Dispose();
            _haspDeviceWatcher = null;

            _haspKeyTimer?.Dispose();
            _haspKeyTimer = null;

            _haspServiceTimer?.Dispose();
            _haspServiceTimer = null;

            _owner = null;
            _haspKeyId = 0;
            _haspWorkplace = null;
            _haspMissingWindow = null;
            _isStarted = false;
            _isShowingMissingWindow = false;
        }

        /// <summary>
        /// Runs on the owner's dispatcher through the watcher. The key id is copied under the lock
        /// and the presence check runs off the UI thread. The state is then checked again, because
        /// Stop, a restart with another key, or another trigger may have changed it during the
        /// await.
        /// </summary>
        private static async void OnHaspDeviceChanged()
        {
            uint keyId;

            lock (SyncRoot)
            {
                if (!_isStarted || _isShowingMissingWindow || _haspMissingWindow != null)
                    return;

                keyId = _haspKeyId;
            }

            var isKeyPresent = await Task.Run(() => HaspKeyPresence.IsKeyPresent(keyId)).ConfigureAwait(true);

            if (isKeyPresent)
                return;

            lock (SyncRoot)
            {
                if (!_isStarted || keyId != _haspKeyId || _isShowingMissingWindow || _haspMissingWindow != null)
                    return;
            }

            StopHaspTimers();
            RequestMissingWindow();
        }

        /// <summary>
        /// Timer callback on a pool thread, so it calls IsKeyPresent directly without blocking the
        /// UI.
        /// </summary>
        private static void CheckHaspKey()
        {
            uint keyId;

            lock (SyncRoot)
            {
                if (!_isStarted || _isShowingMissingWindow || _haspMissingWindow != null)
                    return;

                keyId = _haspKeyId;
            }

            if (HaspKeyPresence.IsKeyPresent(keyId))
                return;

            StopHaspTimers();
            RequestMissingWindow();
        }

        /// <summary>
        /// Same pattern as CheckHaspKey, triggered when IsHaspServiceRunning reports false.
        /// </summary>
        private static void CheckHaspService()
        {
            lock (SyncRoot)
            {
                if (!_isStarted || _isShowingMissingWindow || _haspMissingWindow != null)
                    return;
            }

            if (HaspKeyPresence.IsHaspServiceRunning())
                return;

            StopHaspTimers();
            RequestMissingWindow();
        }

        /// <summary>
        /// Pauses rather than disposes the timers, so StartHaspTimers can resume the same
        /// instances. The fields are read under the lock but changed outside it.
        /// </summary>
        private static void StopHaspTimers()
        {
            Timer haspKeyTimer;
            Timer haspServiceTimer;

            lock (SyncRoot)
            {
                haspKeyTimer = _haspKeyTimer;
                haspServiceTimer = _haspServiceTimer;
            }

            ChangeTimer(haspKeyTimer, Timeout.Infinite, Timeout.Infinite);
            ChangeTimer(haspServiceTimer, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Resumes both timers with a full interval before the next tick, unless monitoring was
        /// stopped while the window was open.
        /// </summary>
        private static void StartHaspTimers()
        {
            Timer haspKeyTimer;
            Timer haspServiceTimer;

            lock (SyncRoot)
            {
                if (!_isStarted)
                    return;

                haspKeyTimer = _haspKeyTimer;
                haspServiceTimer = _haspServiceTimer;
            }

            ChangeTimer(haspKeyTimer, HaspCheckInterval, HaspCheckInterval);
            ChangeTimer(haspServiceTimer, HaspServiceCheckInterval, HaspServiceCheckInterval);
        }

        /// <summary>
        /// A concurrent StopCore may dispose a timer between reading the field and calling Change,
        /// so ObjectDisposedException is ignored. Timeout.Infinite for both values pauses the
        /// timer.
        /// </summary>
        private static void ChangeTimer(Timer timer, int dueTime, int period)
        {
            try
            {
                timer?.Change(dueTime, period);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private static void ChangeTimer(Timer timer, TimeSpan dueTime, TimeSpan period)
        {
            try
            {
                timer?.Change(dueTime, period);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private static void RequestMissingWindow()
        {
            Window owner;

            lock (SyncRoot)
            {
                if (!_isStarted || _isShowingMissingWindow || _haspMissingWindow != null)
                    return;

                // Claimed under the lock, so when two triggers arrive together only the first
                // proceeds. Each later exit path clears the claim through
                // CompleteMissingWindowRequest or ShowHaspKeyMissingWindow.
                _isShowingMissingWindow = true;
                owner = _owner;
            }

            if (owner == null)
            {
                CompleteMissingWindowRequest();
                return;
            }

            Action showMissingWindow = ShowHaspKeyMissingWindow;

            try
            {
                // The window is created on the owner's UI thread: device-change calls are already
                // there, and timer calls are posted with BeginInvoke.
                if (owner.Dispatcher.CheckAccess())
                    showMissingWindow();
                else
                    owner.Dispatcher.BeginInvoke(showMissingWindow);
            }
            catch
            {
                CompleteMissingWindowRequest();
            }
        }

        private static void CompleteMissingWindowRequest()
        {
            lock (SyncRoot)
            {
                _isShowingMissingWindow = false;
                _haspMissingWindow = null;
            }
        }

        private static void ShowHaspKeyMissingWindow()
        {
            Window owner;
            uint keyId;
            string workplace;

            lock (SyncRoot)
            {
                // Monitoring may have stopped between the post and this call. Only the flag is
                // cleared here, because StopCore has already reset the rest.
                if (!_isStarted)
                {
                    _isShowingMissingWindow = false;
                    return;
                }

                owner = _owner;
                keyId = _haspKeyId;
                workplace = _haspWorkplace;
            }

            var missingWindow = new HaspKeyMissingWindow(keyId, workplace)
            {
                Owner = owner
            };

            // Published so that every trigger sees an open window and does nothing while it is
            // shown.
            lock (SyncRoot)
            {
                _haspMissingWindow = missingWindow;
            }

            // Disables every other enabled app window for the dialog's lifetime and re-enables
            // exactly those afterwards, even if ShowDialog throws.
            var windowsToDisable = Application.Current == null
                ? new List<Window>()
                : Application.Current.Windows.OfType<Window>().Where(window => !ReferenceEquals(window, missingWindow) && window.IsEnabled).ToList();

            foreach (var window in windowsToDisable)
            {
                window.IsEnabled = false;
            }

            bool result;

            try
            {
                result = missingWindow.ShowDialog() == true;
            }
            finally
            {
                foreach (var window in windowsToDisable)
                {
                    window.IsEnabled = true;
                }

                CompleteMissingWindowRequest();
            }

            // Anything but true counts as a request to exit.
            if (!result)
            {
                IsShutdownRequested = true;
                Application.Current?.Shutdown();
                return;
            }

            StartHaspTimers();
        }
    }
}
