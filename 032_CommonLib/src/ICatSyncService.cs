using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cat.Desktop.SDK.Services;
using Cat.Sync.SQLite.SDK.Models;

namespace CommonLib
{
    /// <summary>
    /// Provides functionality for synchronizing data with a server, including event notification and synchronization
    /// management.
    /// </summary>
    /// <remarks>Implementations of this interface are responsible for managing the synchronization
    /// process, which involves initiating sync operations, handling connection state, and managing the lifecycle
    /// of the synchronization service. Typical usage includes initializing the service, responding to sync events
    /// (such as progress and completion), and properly destroying the service when synchronization is no longer
    /// needed.</remarks>
    public interface ICatSyncService
    {
        /// <summary>
        /// Occurs when the synchronization step has changed during a sync operation.
        /// </summary>
        event EventHandler<SyncStepChangedEventArgs> SyncStepChanged;

        /// <summary>
        /// Occurs when a synchronization operation has completed.
        /// </summary>
        event EventHandler<SyncCompletedEventArgs> SyncCompleted;

        /// <summary>
        /// Indicates that a pipe has been unexpectedly disconnected.
        /// </summary>
        event EventHandler<EventArgs> PipeDisconnected;

        /// <summary>
        /// Performs maintenance operations, optionally skipping the retention policy.
        /// </summary>
        /// <returns>A task that represents the asynchronous maintenance operation. The result holds the update
        /// failure type, if any.</returns>
        Task<UpdateFailureType?> Maintain(bool skipRetentionPolicy);

        /// <summary>
        /// Initializes the synchronization service before initiating synchronization operations.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Releases all resources used by the service and stops any ongoing background operations.
        /// </summary>
        void Destroy();

        /// <summary>
        /// Starts the background synchronization timer used to periodically synchronize data with the server.
        /// </summary>
        void StartBackgroundSyncTimer();

        /// <summary>
        /// Displays a sync notification based on the specified update failure type.
        /// </summary>
        /// <param name="type">The type of update failure that triggered the notification.</param>
        /// <param name="needPipeSend">Specifies whether the sync state must be sent to CAT.Host.</param>
        /// <param name="description">Optional collection of catalog descriptions to include with the notification.</param>
        void ShowNotification(
            UpdateFailureType? type = null,
            bool needPipeSend = false,
            List<SQLiteBatchResponse.CatalogModel> description = null
        );

        /// <summary>
        /// Returns the synchronization history for each catalog category.
        /// </summary>
        /// <returns>A dictionary that maps each catalog category name to a list of catalog names synchronized for that
        /// category.</returns>
        Dictionary<string, List<string>> GetSyncHistory();

        /// <summary>
        /// Returns a sample of the synchronization history grouped by catalog category.
        /// </summary>
        /// <returns>A dictionary containing, for each catalog category, a list of catalog names included in the
        /// synchronization sample.</returns>
        Dictionary<string, List<string>> GetSyncHistorySample();

        /// <summary>
        /// Removes all records of previously synchronized catalog entity types.
        /// </summary>
        void ClearSyncHistory();

        /// <summary>
        /// Asynchronously determines whether a synchronization operation is currently running on any external instance.
        /// </summary>
        /// <returns>A tuple containing two values: the first indicates whether another instance is synchronizing catalogs of
        /// the same structure version; the second whether it is synchronizing catalogs of a different structure version.</returns>
        Task<(bool InProcess, bool InProcessDifferentStructVersion)> IsExternalSyncRunning();
        
        /// <summary>
        /// Sets the sync image shown in the synchronization notification window.
        /// </summary>
        void SetImage();
    }
}
