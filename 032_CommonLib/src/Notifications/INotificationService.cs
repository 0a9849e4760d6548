namespace CommonLib.Notifications
{
    /// <summary>
    /// Defines the contract for a notification service that manages the display and tracking of notifications.
    /// </summary>
    /// <remarks>Implementations of this interface can be used to show notifications in a user interface,
    /// register and unregister windows that can display notifications, and remove specific notifications by
    /// their unique identifiers.</remarks>
    public interface INotificationService
    {
        /// <summary>
        /// Displays the specified notification to the user.
        /// </summary>
        /// <param name="notification">The notification to show.</param>
        void ShowNotification(INotification notification);

        /// <summary>
        /// Registers the specified window to receive notification services.
        /// </summary>
        /// <param name="window">The window instance to register.</param>
        void RegisterWindow(INotifiableWindow window);

        /// <summary>
        /// Unregisters the specified window from receiving notifications.
        /// </summary>
        /// <param name="window">The window instance to unregister.</param>
        void UnregisterWindow(INotifiableWindow window);
        
        /// <summary>
        /// Removes the notification with the specified unique identifier.
        /// </summary>
        /// <param name="id">The unique identifier of the notification to remove.</param>
        void RemoveNotification(int id);
    }
}
