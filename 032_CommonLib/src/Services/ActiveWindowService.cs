using System;
using System.Collections.Generic;
using System.Windows;
using CommonLib.Notifications;

namespace CommonLib.Services
{
    /// <summary>
    /// Remembers the last activated registered window and supplies it as a dialog owner, falling
    /// back to the application's main window.
    /// </summary>
    public sealed class ActiveWindowService : IActiveWindowProvider
    {
        private readonly object _lock = new();
        private readonly List<WeakReference<INotifiableWindow>> _registered = new();

        // Последнее активное окно (слабая ссылка, чтобы не продлевать жизнь окну)
        private readonly WeakReference<Window> _active = new(null);

        public event EventHandler<Window> ActiveChanged;

        public void Register(INotifiableWindow window)
        {
            // Weak references keep registration from holding windows alive; entries whose window
            // was collected stay in the list.
            _registered.Add(new WeakReference<INotifiableWindow>(window));

            // Если это WPF окно — подпишемся на событие WindowActivated
            if (window is Window)
            {
                // Removing first means a repeated Register never subscribes twice.
                window.WindowActivated -= OnWindowActivated; // на всякий случай
                window.WindowActivated += OnWindowActivated;
            }

        }

        public void Unregister(INotifiableWindow window)
        {
            _registered.RemoveAll(wr => wr.TryGetTarget(out var t) && t == window);
            if (window is Window w)
            {
                window.WindowActivated -= OnWindowActivated;
                // The remembered window is forgotten only if it is the one being unregistered.
                if (_active.TryGetTarget(out var t) && t == w)
                    _active.SetTarget(null);
            }
        }

        public Window GetActiveOrMain()
        {
            // 1) Попробуем вернуть «реально активное» (мы его уже подписали через Register)
            if (_active.TryGetTarget(out var w) && w?.IsVisible == true)
                return w;

            // 2) Fallback: MainWindow приложения
            var main = Application.Current?.MainWindow;
            // A hidden or closed active window fails the visibility check above and falls through
            // to MainWindow.
            if (main != null)
                return main;

            // 3) Если вообще нет Application.Current — бросаем исключение,
            // чтобы сразу увидеть проблему интеграции.
            throw new InvalidOperationException("Нет Application или MainWindow.");
        }

        private void OnWindowActivated(object sender, EventArgs e)
        {
            // Activation of a window that is not visible never changes the remembered window.
            if (sender is Window w && w.IsVisible)
            {
                lock (_lock)
                {
                    _active.SetTarget(w);
                }
                // Raised outside the lock, so handlers can call back into this service.
                ActiveChanged?.Invoke(this, w);
            }
        }
    }
}
