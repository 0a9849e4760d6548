// Stand-in for ToastNotifications.Core.NotificationDisplayPart (ToastNotifications): the element a toast is shown with.
using System.Windows.Controls;

namespace ToastNotifications.Core
{
    public abstract class NotificationDisplayPart : UserControl
    {
    }
}
