/*
 * Turns Windows device-tree change notifications that reach a WPF window into one debounced
 * callback on that window's dispatcher. Attach hooks the window's message procedure, and each
 * matching message restarts a one-shot timer. When the timer fires without being restarted, the
 * callback is posted to the UI thread. Dispose unhooks, drops the timer and clears the window,
 * which also makes a timer callback already under way return without posting.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Interop;

namespace CommonLib
{
    public sealed class DeviceChangeWatcher : IDisposable
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVNODES_CHANGED = 0x0007;

        private readonly Action _onDeviceChanged;
        private readonly TimeSpan _debounceDelay;

        private HwndSource _source;
        private Timer _debounceTimer;
        private Window _window;

        public DeviceChangeWatcher(Action onDeviceChanged, TimeSpan debounceDelay)
        {
            _onDeviceChanged = onDeviceChanged;
            _debounceDelay = debounceDelay;
        }

        /// <summary>
        /// Attaches at most once. If the window has no native handle yet, nothing is hooked and a
        /// later call can try again.
        /// </summary>
        public void Attach(Window window)
        {
            if (_source != null || window == null)
                return;

            var handle = new WindowInteropHelper(window).Handle;

            if (handle == IntPtr.Zero)
                return;

            _window = window;
            _source = HwndSource.FromHwnd(handle);
            _source?.AddHook(WndProc);
        }

        public void Dispose()
        {
            if (_source != null)
            {
                _source.RemoveHook(WndProc);
                _source = null;
            }

            _debounceTimer?.Dispose();
            _debounceTimer = null;
            _window = null;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE && wParam.ToInt64() == DBT_DEVNODES_CHANGED)
            {
                try
                {
                    Schedule();
                }
                catch
                {
                }
            }

            // Returns zero without setting handled, so the message still reaches other hooks and
            // default processing.
            return IntPtr.Zero;
        }

        private void Schedule()
        {
            if (_debounceTimer == null)
            {
                // A burst of messages inside the delay fires once: with a 2-second delay and
                // messages at 0 s and 1.5 s, the callback runs at 3.5 s.
                _debounceTimer = new Timer(OnDebounceElapsed, null, _debounceDelay, Timeout.InfiniteTimeSpan);
            }
            else
            {
                _debounceTimer.Change(_debounceDelay, Timeout.InfiniteTimeSpan);
            }
        }

        private void OnDebounceElapsed(object state)
        {
            try
            {
                var window = _window;

                if (window == null)
                    return;

                window.Dispatcher.BeginInvoke(_onDeviceChanged);
            }
            catch
            {
            }
        }
    }
}
