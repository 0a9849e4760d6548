using System.Windows;
using ToastNotifications.Core;

namespace CommonLib.Notifications
{
    /// <summary>
    /// Defines a contract for a notification that contains a message, options, and a caption.
    /// </summary>
    /// <remarks>The <see cref="INotification"/> interface is used to represent a notification that can be
    /// displayed in a user interface. It provides properties to access the message, options, and caption of the
    /// notification.</remarks>
    public interface INotification
    {
        /// <summary>
        /// Gets the message content of the notification.
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Gets the caption of the notification.
        /// </summary>
        string Caption { get; }

        /// <summary>
        /// Gets the options associated with the notification.
        /// </summary>
        MessageOptions Options { get; }

        /// <summary>
        /// Returns the owner window of this notification. It is a method rather than a property, so
        /// implementations may resolve the window when it is called.
        /// </summary>
        Window GetOwner();
    }
}
