using System;
using System.Windows;
using BrokerDataClasses.DTS;

namespace Broker
{
    /// <summary>
    /// The documents that belong to the open declaration (KDT, KDT/KTS, KTS, DTS, PGC): their links to it and
    /// their saving, as SaveDTS does it for the DTS.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// The open DTS-1 takes the open declaration.
        /// </summary>
        private void SetReferenceDTS()
        {
            if (fDTS is DTS1 dts1)
                dts1.fdt = fData;
        }

        private void SetReferenceKTS()
        {
            if (fKTS != null)
                fKTS.DT = fData;
        }

        /// <summary>
        /// The KDT takes the declaration it corrects and, for its electronic copy, the declaration's box A and box 54.
        /// </summary>
        private void SetReferencesKDT()
        {
            if (fKDT == null || fData == null)
                return;
            fKDT.DT = fData;
            fKDT.ElGADT = fData.gA;
            fKDT.g50_g54_el = fData.g50_g54;
        }

        private void SetReferencesKDTKTS()
        {
            if (fKdtkts == null || fData == null)
                return;
            fKdtkts.DT = fData;
            fKdtkts.ElGADT = fData.gA;
            fKdtkts.g50_g54_el = fData.g50_g54;
        }

        private void SetReferencesPGC()
        {
            if (fPGC == null || fData == null)
                return;
            fPGC.DT = fData;
            fPGC.ElGADT = fData.gA;
            fPGC.g50_g54_el = fData.g50_g54;
        }

        /// <summary>
        /// Saves the open KDT or KDT/KTS linked to the declaration; a declaration never saved must be saved first,
        /// and declining that saves nothing.
        /// </summary>
        public void SaveKDT(bool allowCloud = true)
        {
            if (fKDT != null)
            {
                bool gtdSaved = SaveOwnerFirst("КДТ", allowCloud);
                if (fData == null || fData.ID == Guid.Empty)
                    return;
                fKDT.OwnerID = fData.ID;
                fKDT.BuildXmlProperties();
                SaveRelationWithCloud(fKDT, gtdSaved, false, allowCloud);
                fKDTAutoSaver.ClearAutoSaveData();
            }
            if (fKdtkts != null)
            {
                bool gtdSaved = SaveOwnerFirst("КДТ", allowCloud);
                if (fData == null || fData.ID == Guid.Empty)
                    return;
                fKdtkts.OwnerID = fData.ID;
                fKdtkts.BuildXmlProperties();
                SaveRelationWithCloud(fKdtkts, gtdSaved, false, allowCloud);
                fKDTKTSAutoSaver.ClearAutoSaveData();
            }
            RefreshStateButtons();
        }

        /// <summary>
        /// Saves the open PGC linked to the declaration, as SaveKDT.
        /// </summary>
        public void SavePGC(bool allowCloud = true)
        {
            if (fPGC == null)
                return;
            bool gtdSaved = SaveOwnerFirst("РОП", allowCloud);
            if (fData == null || fData.ID == Guid.Empty)
                return;
            fPGC.OwnerID = fData.ID;
            fPGC.BuildXmlProperties();
            SaveRelationWithCloud(fPGC, gtdSaved, false, allowCloud);
            fPGCAutoSaver.ClearAutoSaveData();
            RefreshStateButtons();
        }

        /// <summary>
        /// A declaration never saved is saved (if the user agrees) before a document of it; true when it was saved here.
        /// </summary>
        private bool SaveOwnerFirst(string document, bool allowCloud)
        {
            if (fData == null || fData.ID != Guid.Empty)
                return false;
            if (MessageBox.Show("Для сохранения " + document + ", необходимо сначало сохранить ДТ!\r\nСохранить ДТ и " + document + "?", "Внимание!",
                    MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return false;
            fData.BuildXmlProperties();
            SaveGTDWithCloud(true, allowCloud);
            return true;
        }

        /// <summary>
        /// The DTS just created is saved with the declaration and its pages are opened.
        /// </summary>
        private void SaveAndOpenDTS()
        {
            if (fDTS != null)
            {
                ((DTS1)fDTS).BuilXmlProperties();
                SaveDTS();
                SetReferenceDTS();
                OpenDTS1();
                OpenDTS3();
            }
            else if (fDTS2 != null)
            {
                SaveDTS();
                OpenDTS2Forms();
            }
        }
    }
}
