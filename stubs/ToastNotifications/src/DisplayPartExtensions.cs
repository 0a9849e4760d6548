// Stand-in for the Bind helper of ToastNotifications.Messages (ToastNotifications): a display part shows the
// notification it is bound to (its DataContext).
using ToastNotifications.Core;

namespace ToastNotifications.Messages
{
    public static class DisplayPartExtensions
    {
        public static void Bind(this NotificationDisplayPart displayPart, NotificationBase notification)
        {
            displayPart.DataContext = notification;
        }
    }
}
