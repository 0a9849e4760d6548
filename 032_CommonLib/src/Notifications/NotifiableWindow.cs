/*
 * A plain WPF window that hands notification registration, cleanup and sync status hosting to a
 * NotifiableWindowController. It supplies a WindowSyncStatusHost factory and a relay that
 * re-raises Activated as WindowActivated, with the window as sender.
 */
using System;
using System.Windows;
using CommonLib.CatSyncStatus;

namespace CommonLib.Notifications
{
    public class NotifiableWindow : Window, INotifiableWindow, ICatSyncStatusWindow
    {
        private readonly NotifiableWindowController _controller;
        public event EventHandler WindowActivated;

        /// <summary>
        /// Whatever host the factory returned, or null if creating it failed.
        /// </summary>
        public ICatSyncStatusHost SyncStatusHost => _controller.SyncStatusHost;

        public NotifiableWindow()
        {
            _controller = new NotifiableWindowController(
                                       this,
                                       this, // это INotifiableWindow
                                       () => new WindowSyncStatusHost(this),
                                       (_, e) => WindowActivated?.Invoke(this, e)
                                      );
        }
    }
}
