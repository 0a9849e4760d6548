/*
 * Wires a window into the notification service and into the active-window provider taken from the
 * container, and creates the window's sync status host. When the window closes, all of that is
 * undone. Activated and Closed are subscribed through WeakEventManager, so the event source does
 * not keep this controller alive. If any step in the constructor throws, the finally block rolls
 * back both registrations, closes the host and removes both handlers, then lets the exception
 * propagate.
 */
using System;
using System.Windows;
using static BrokerDataClasses.Bootstrap;
using CommonLib.CatSyncStatus;
using CommonLib.Services;

namespace CommonLib.Notifications
{
    public sealed class NotifiableWindowController
    {
        private readonly Window _window;
        private readonly INotifiableWindow _notifiable;
        private readonly IActiveWindowProvider _activeWindowProvider;
        private readonly Action<object, EventArgs> _onActivatedRelay;

        public ICatSyncStatusHost SyncStatusHost { get; }

        public NotifiableWindowController(
            Window window,
            INotifiableWindow notifiable,
            Func<ICatSyncStatusHost> hostFactory,
            Action<object, EventArgs> onActivatedRelay)
        {
            _window        = window ?? throw new ArgumentNullException(nameof(window));
            _notifiable    = notifiable ?? throw new ArgumentNullException(nameof(notifiable));
            // A null relay is replaced with an empty delegate, so Window_Activated can always
            // invoke it.
            _onActivatedRelay = onActivatedRelay ?? (delegate { });
            // Resolved during construction, so IActiveWindowProvider must already be registered in
            // the container before any such window is created.
            _activeWindowProvider = Container.Resolve<IActiveWindowProvider>();

            WeakEventManager<Window, EventArgs>.AddHandler(_window, nameof(_window.Activated), Window_Activated);
            WeakEventManager<Window, EventArgs>.AddHandler(_window, nameof(_window.Closed), Window_Closed);

            // This flag becomes true only after the host is created and both registrations
            // succeed, so rollback runs only for a partial setup.
            bool success = false;
            try
            {
                // создаём хост в точке вызова фасада
                SyncStatusHost = hostFactory?.Invoke();

                NotificationService.Ref().RegisterWindow(_notifiable);
                _activeWindowProvider.Register(_notifiable);
        
                success = true;
            }
            finally
            {
                if (!success)
                {
                    // откат — только если упали до конца
                    try { NotificationService.Ref().UnregisterWindow(_notifiable); } catch { }
                    try { _activeWindowProvider.Unregister(_notifiable); } catch { }
                    // Each rollback call swallows its own exception so that the original failure
                    // is the one that reaches the caller.
                    try { SyncStatusHost?.CloseSyncStatus(); } catch { }
                    
                    WeakEventManager<Window, EventArgs>.RemoveHandler(_window, nameof(_window.Activated), Window_Activated);
                    WeakEventManager<Window, EventArgs>.RemoveHandler(_window, nameof(_window.Closed), Window_Closed);
                }
            }
        }
        
        private void Window_Activated(object sender, EventArgs e)
        {
            _onActivatedRelay?.Invoke(sender, e);
        }

        /// <summary>
        /// Undoes the constructor's registrations in the same order. The finally block removes both
        /// handlers even if unregistering throws, so the closed window sends no further events to
        /// this controller.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                NotificationService.Ref().UnregisterWindow(_notifiable);
                _activeWindowProvider.Unregister(_notifiable);
                SyncStatusHost?.CloseSyncStatus();
            }
            finally
            {
                WeakEventManager<Window, EventArgs>.RemoveHandler(_window, nameof(_window.Activated), Window_Activated);
                WeakEventManager<Window, EventArgs>.RemoveHandler(_window, nameof(_window.Closed), Window_Closed);
            }
        }
    }
}
