/*
 * A DevExpress ribbon window that hands notification registration, cleanup and sync status hosting
 * to a NotifiableWindowController. It supplies a RibbonSyncStatusHost factory and a relay that
 * re-raises Activated as WindowActivated, with the window as sender.
 */
using System;
using DevExpress.Xpf.Ribbon;
using CommonLib.CatSyncStatus;

namespace CommonLib.Notifications
{
    public class NotifiableRibbonWindow : DXRibbonWindow, INotifiableWindow, ICatSyncStatusWindow
    {
        private readonly NotifiableWindowController _controller;
        public event EventHandler WindowActivated;

        /// <summary>
        /// Whatever host the factory returned, or null if creating it failed.
        /// </summary>
        public ICatSyncStatusHost SyncStatusHost => _controller.SyncStatusHost;

        public NotifiableRibbonWindow()
        {
            _controller = new NotifiableWindowController(
                                       this,
                                       this,
                                       () => new RibbonSyncStatusHost(this),
                                       (_, e) => WindowActivated?.Invoke(this, e)
                                      );
        }
    }
}
