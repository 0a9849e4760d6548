// Stand-in for ToastNotifications.Core.MessageOptions (ToastNotifications): the options of one toast.
using System;

namespace ToastNotifications.Core
{
    public class MessageOptions
    {
        public bool FreezeOnMouseEnter { get; set; }

        public bool UnfreezeOnMouseLeave { get; set; }

        public bool ShowCloseButton { get; set; }

        public Action<NotificationBase> NotificationClickAction { get; set; }

        public Action<NotificationBase> CloseClickAction { get; set; }

        public object Tag { get; set; }
    }
}
