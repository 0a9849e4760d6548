// Stand-in for ToastNotifications.Core.NotificationBase (ToastNotifications): a toast with its message, options
// and the element that displays it. Whoever shows the toast also takes it away.

namespace ToastNotifications.Core
{
    public abstract class NotificationBase
    {
        protected NotificationBase(string message, MessageOptions options)
        {
            Message = message;
            Options = options ?? new MessageOptions();
        }

        public string Message { get; }

        public MessageOptions Options { get; }

        public abstract NotificationDisplayPart DisplayPart { get; }

        public virtual void Close()
        {
        }
    }
}
