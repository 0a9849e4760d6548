using System;

namespace CommonLib.Notifications
{
    /// <summary>
    /// Defines a window that supports notifications and provides an event for tracking
    /// focus restoration.
    /// </summary>
    public interface INotifiableWindow
    {
        /// <summary>
        /// Occurs when the window becomes active again after focus was lost.
        /// </summary>
        event EventHandler WindowActivated;
    }
}
