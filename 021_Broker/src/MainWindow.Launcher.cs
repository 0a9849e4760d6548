namespace Broker
{
    public partial class MainWindow
    {
        /// <summary>
        /// The declaration handed to another module by the launcher (025) keeps this window told of its changes.
        /// </summary>
        public void RegistrEvent()
        {
            if (fData == null)
                return;
            fData.PropertyChanged -= fData_PropertyChanged;
            fData.NeedCloseTabListGoodys -= fData_NeedCloseTabListGoodys;
            fData.PropertyChanged += fData_PropertyChanged;
            fData.NeedCloseTabListGoodys += fData_NeedCloseTabListGoodys;
        }

        /// <summary>
        /// The launcher's save when the licence stops: the open documents are closed with their save
        /// questions. False when none is open, so the launcher runs the autosave instead.
        /// </summary>
        public bool ForceSaveOnShutdown()
        {
            if (!HasOpenDocuments)
                return false;
            return CloseOpenDocuments();
        }

        /// <summary>
        /// Writes the autosave file of every open document now.
        /// </summary>
        public void ForceAutoSaveAll()
        {
            try
            {
                SaveFocusedElement();
            }
            catch
            {
            }
            fGTDAutoSaver?.SaveNow();
            fKTSAutoSaver?.SaveNow();
            fDTSAutoSaver?.SaveNow();
            fKDTAutoSaver?.SaveNow();
            fKDTKTSAutoSaver?.SaveNow();
            fPGCAutoSaver?.SaveNow();
        }
    }
}
