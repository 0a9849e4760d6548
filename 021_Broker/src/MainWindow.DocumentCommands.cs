using System;
using System.IO;
using System.Windows;
using BrokerDataClasses;
using DevExpress.Xpf.Core;
using Sector.Core;

namespace Broker
{
    /// <summary>
    /// The document-creation members of the ribbon handlers, the cloud check window, the send
    /// window and the save of the declaration before a converted copy is made.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// The selected document tab: its page and the save of the document that page shows.
        /// </summary>
        private sealed class ActiveTab
        {
            private readonly MainWindow fWindow;

            public ActiveTab(MainWindow window, PageInfo page)
            {
                fWindow = window;
                Page = page;
            }

            public PageInfo Page { get; }

            /// <summary>
            /// Saves the document of the page to the database, without questions and without the cloud.
            /// </summary>
            public void DataBase_Save()
            {
                switch (Page.Type)
                {
                    case PageInfo.PageType.GTDMain:
                    case PageInfo.PageType.GTDGoodys:
                    case PageInfo.PageType.ListGoodys:
                        fWindow.SaveGTD(false, false);
                        break;
                    case PageInfo.PageType.DTS1:
                    case PageInfo.PageType.DTS2:
                    case PageInfo.PageType.DTS3:
                    case PageInfo.PageType.DTS4:
                    case PageInfo.PageType.DTS2Main:
                    case PageInfo.PageType.DTS236:
                    case PageInfo.PageType.DTS46:
                    case PageInfo.PageType.DTS56:
                    case PageInfo.PageType.DTS61:
                        fWindow.SaveDTS(false);
                        break;
                    case PageInfo.PageType.KDT:
                    case PageInfo.PageType.KDTGoodys:
                    case PageInfo.PageType.KDTListGoodys:
                    case PageInfo.PageType.KDTKTS:
                    case PageInfo.PageType.KDTKTSMain:
                    case PageInfo.PageType.KDTKTSGoodys:
                    case PageInfo.PageType.KDTKTSListGoodys:
                    case PageInfo.PageType.KDTKTSCorrection:
                        fWindow.SaveKDT(false);
                        break;
                    case PageInfo.PageType.PGC:
                    case PageInfo.PageType.PGCGoodys:
                    case PageInfo.PageType.PGCListGoodys:
                        fWindow.SavePGC(false);
                        break;
                }
            }
        }

        /// <summary>
        /// The selected document tab; null when no document tab is selected.
        /// </summary>
        private ActiveTab FActiveTab
        {
            get { return (Tabs?.SelectedItem as DXTabItem)?.Tag is PageInfo page ? new ActiveTab(this, page) : null; }
        }

        /// <summary>
        /// The declaration the ribbon's document commands act on.
        /// </summary>
        private BrokerDataClasses.GTD FDataCommonForMenu
        {
            get { return fData; }
        }

        /// <summary>
        /// The document shown on the selected tab (the declaration when the tab shows none of the
        /// documents opened beside it).
        /// </summary>
        private SaveObject DocCommon
        {
            get
            {
                switch (FActiveTab?.Page.Type)
                {
                    case PageInfo.PageType.DTS1:
                    case PageInfo.PageType.DTS2:
                    case PageInfo.PageType.DTS3:
                    case PageInfo.PageType.DTS4:
                        return fDTS;
                    case PageInfo.PageType.DTS2Main:
                    case PageInfo.PageType.DTS236:
                    case PageInfo.PageType.DTS46:
                    case PageInfo.PageType.DTS56:
                    case PageInfo.PageType.DTS61:
                        return fDTS2;
                    case PageInfo.PageType.KDT:
                    case PageInfo.PageType.KDTGoodys:
                    case PageInfo.PageType.KDTListGoodys:
                        return fKDT;
                    case PageInfo.PageType.KDTKTS:
                    case PageInfo.PageType.KDTKTSMain:
                    case PageInfo.PageType.KDTKTSGoodys:
                    case PageInfo.PageType.KDTKTSListGoodys:
                    case PageInfo.PageType.KDTKTSCorrection:
                        return fKdtkts;
                    case PageInfo.PageType.KTS:
                    case PageInfo.PageType.KTSGoody:
                    case PageInfo.PageType.KTSListGoodys:
                        return fKTS;
                    case PageInfo.PageType.PGC:
                    case PageInfo.PageType.PGCGoodys:
                    case PageInfo.PageType.PGCListGoodys:
                        return fPGC;
                    default:
                        return fData;
                }
            }
        }

        /// <summary>
        /// After a document was created from the declaration: the start page's document list is
        /// reread, so the new document shows there. A failure is logged, not shown.
        /// </summary>
        private void TryThatRequestMustBeExecutedAfterCreateNewDT()
        {
            try
            {
                RefreshStartPageDataSource();
            }
            catch (Exception ex)
            {
                BrokerDataClasses.Service.GTDService.Logger.GetLogger().LogException(ex);
            }
        }

        /// <summary>
        /// Opens the cloud check of the declaration's electronic copy. When there is something
        /// to save, the declaration and its documents are saved first, silently. From the window
        /// the copy can be exported (without a new check) or the check run again.
        /// </summary>
        private void OpenCloudFLK(string xmlValue, bool needSave, bool isSaveToCustomLocation)
        {
            if (fData == null)
                return;
            if (needSave)
                SaveWithoutMessages();
            var window = new CloudFLKWindow(fData, GetDeclarationSyncContext(), xmlValue, new BoxNavigator(this),
                () =>
                {
                    if (fData.Resolution == 2)
                        ExportEl_r2(isSaveToCustomLocation, false);
                    else
                        ExportEl_ASYCUDA(isSaveToCustomLocation, false);
                },
                () => bFLK_ItemClick(isSaveToCustomLocation, null))
            {
                Owner = this
            };
            window.Show();
        }

        /// <summary>
        /// Opens the send window for the declaration: its file is written from the declaration's
        /// XML under a random name in the temporary folder, its printout is made on demand.
        /// </summary>
        private void OpenSendDT_win(SendDT_toServer_win.SendTypeEnum type)
        {
            if (fData == null)
                return;
            var file = fData.SaveToFileFromXmlProperties(Path.GetRandomFileName(), true);
            var window = new SendDT_toServer_win(fData, SendDT_toServer_win.DocTypeEnum.GTD, type, file, fData.Print)
            {
                Owner = this
            };
            window.ShowDialog();
        }

        /// <summary>
        /// Saves the declaration without questions; with makeCopies the documents opened beside it
        /// (DTS, KDT, PGC) are saved too; with saveCopyInFolder a file copy of the saved
        /// declaration is written to the BackUp folder.
        /// </summary>
        public MessageBoxResult SaveGTD(bool makeCopies, bool saveCopyInFolder, bool allowCloud = true)
        {
            MessageBoxResult result = SaveGTD(false, allowCloud);
            if (result != MessageBoxResult.Yes)
                return result;
            if (makeCopies)
            {
                if (fDTS != null || fDTS2 != null)
                    SaveDTS(allowCloud);
                if (fKDT != null || fKdtkts != null)
                    SaveKDT(allowCloud);
                if (fPGC != null)
                    SavePGC(allowCloud);
            }
            if (saveCopyInFolder && fData.ID != Guid.Empty)
            {
                string name = string.Format("{0}_{1:yyyyMMddHHmmss}.xd3", string.IsNullOrEmpty(fData.NumID) ? fData.ID.ToString() : fData.NumID, DateTime.Now);
                foreach (char c in Path.GetInvalidFileNameChars())
                    name = name.Replace(c, '_');
                fData.SaveToFile(Path.Combine(InitializeBackupFolder.GetBackupDirectory(), name));
            }
            return result;
        }
    }
}
