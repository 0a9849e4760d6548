/*
 * A Notification that also carries an optional UpdateFailureType. Its CloneForWindow override
 * copies the option flags and click actions into new MessageOptions whose Tag is a weak reference
 * to the target window. The failure type is passed through, which the base clone would not do.
 */
using System;
using System.Windows;
using Cat.Desktop.SDK.Services;
using ToastNotifications.Core;

namespace CommonLib.Notifications
{
    public class CatSyncNotification : Notification
    {
        public CatSyncNotification(string message, string caption, UpdateFailureType? type, MessageOptions options) : base(message, caption, options)
        {
            FailureType = type;
        }

        public UpdateFailureType? FailureType { get; }

        public override Notification CloneForWindow(Window newWindow)
        {
            var opts = new MessageOptions
                       {
                           FreezeOnMouseEnter   = this.Options.FreezeOnMouseEnter,
                           UnfreezeOnMouseLeave = this.Options.UnfreezeOnMouseLeave,
                           ShowCloseButton      = this.Options.ShowCloseButton,
                           NotificationClickAction = this.Options.NotificationClickAction,
                           CloseClickAction        = this.Options.CloseClickAction,
                           Tag                     = new WeakReference<Window>(newWindow),
                       };
            // The copy is built through the constructor, so it gets a new Id.
            return new CatSyncNotification(Message, Caption, this.FailureType, opts);
        }
    }
}
