/*
 * The toast view for a Notification; the constructor loads its XAML and binds it to the given
 * notification.
 */
using System.Windows.Controls;
using ToastNotifications.Messages;

namespace CommonLib.Notifications;

public partial class NotificationDisplayPart : ToastNotifications.Core.NotificationDisplayPart
{
    public NotificationDisplayPart(Notification notification)
    {
        InitializeComponent();

        this.Bind(notification);
    }
}
