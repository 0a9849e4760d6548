namespace Broker
{
    public partial class MainWindow
    {
        /// <summary>
        /// A customs-value correction (KTS) is open beside the declaration: its command stays shown even when the
        /// settings hide KTS.
        /// </summary>
        private bool HasKTS()
        {
            return fKTS != null;
        }

        private Services.DeclarationSyncService fSyncService;

        /// <summary>
        /// The cloud sync of the open declaration; its conflict and error dialogs belong to this window.
        /// </summary>
        private Services.DeclarationSyncService _syncService
        {
            get { return fSyncService ?? (fSyncService = new Services.DeclarationSyncService(this)); }
        }

        /// <summary>
        /// Stops the autosave of the open documents.
        /// </summary>
        public void Dispose()
        {
            fGTDAutoSaver?.Stop();
            fKTSAutoSaver?.Stop();
            fDTSAutoSaver?.Stop();
            fKDTAutoSaver?.Stop();
            fKDTKTSAutoSaver?.Stop();
            fPGCAutoSaver?.Stop();
        }
    }
}
