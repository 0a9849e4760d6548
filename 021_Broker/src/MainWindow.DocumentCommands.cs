using System;
using DevExpress.Xpf.Core;
using Sector.Core;

namespace Broker
{
    /// <summary>
    /// The document-creation members of the ribbon handlers: the selected document tab and the
    /// document its commands act on.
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
    }
}
