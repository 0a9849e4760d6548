namespace CommonLib.CatSyncStatus
{
    /// <summary>
    /// Defines a contract for a CAT synchronization status host that manages the display and closure
    /// of synchronization status reports.
    /// </summary>
    /// <remarks>This interface provides methods to show and close a synchronization status window.</remarks>
    public interface ICatSyncStatusHost
    {
        /// <summary>
        /// Displays the current CAT synchronization status and returns the corresponding status object.
        /// </summary>
        /// <returns>A <see cref="CatSyncStatus"/> object that represents the current synchronization state.</returns>
        CatSyncStatus ShowSyncStatus();

        /// <summary>
        /// Closes the CAT synchronization status window.
        /// </summary>
        void CloseSyncStatus();
    }
    
    /// <summary>
    /// Defines a contract for a window that can display and manage the synchronization status of CAT data.
    /// </summary>
    public interface ICatSyncStatusWindow
    {
        /// <summary>
        /// Gets the instance responsible for hosting the synchronization status display.
        /// </summary>
        ICatSyncStatusHost SyncStatusHost { get; }
    
    }
}
