using System;
using System.Windows;
using CommonLib.Notifications;

namespace CommonLib.Services
{
    /// <summary>
    /// Provides information about the application's active and main windows.
    /// </summary>
    /// <remarks>
    /// Implementations track registered <see cref="INotifiableWindow"/> instances and update
    /// the reference used for notifications when the active window changes.
    /// </remarks>
    public interface IActiveWindowProvider
    {
        /// <summary>
        /// Returns the currently active window if available; otherwise the main application window.
        /// </summary>
        Window GetActiveOrMain();

        /// <summary>
        /// Raised whenever the active window changes to a registered window.
        /// </summary>
        event EventHandler<Window> ActiveChanged;

        /// <summary>
        /// Registers a window so it can be tracked for activation events.
        /// </summary>
        void Register(INotifiableWindow window);

        /// <summary>
        /// Stops tracking an already registered window.
        /// </summary>
        void Unregister(INotifiableWindow window);
    }
}
