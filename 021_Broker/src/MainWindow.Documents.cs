using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using BrokerDataClasses.DTS;
using DevExpress.Xpf.Core;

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

        /// <summary>
        /// Selects the tab of the page type, or opens it: the page made by createPage on a scaled canvas, as the KTS
        /// pages open. Returns the page.
        /// </summary>
        private UserControl OpenDocumentPage(PageInfo.PageType type, string header, bool allowHide, double width, double height,
            Func<LayerManager, UserControl> createPage)
        {
            foreach (DXTabItem item in Tabs.Items)
                if ((item.Tag as PageInfo).Type == type)
                {
                    Tabs.SelectedItem = item;
                    SetPageScale(item);
                    return (item.Tag as PageInfo).UC as UserControl;
                }

            DXTabItem tab = new DXTabItem();
            tab.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            tab.AllowHide = allowHide ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
            tab.Header = header;
            Tabs.Items.Add(tab);

            ScrollViewer scrollViewer = new ScrollViewer();
            scrollViewer.Tag = fScaleFactor;
            scrollViewer.HorizontalAlignment = HorizontalAlignment.Stretch;
            scrollViewer.VerticalAlignment = VerticalAlignment.Stretch;
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Canvas canvas = new Canvas();
            canvas.Height = 10;
            scrollViewer.Content = canvas;

            PageInfo pageInfo = new PageInfo();
            pageInfo.Type = type;
            pageInfo.Index = 0;
            pageInfo.LayerManager = new LayerManager(canvas);
            pageInfo.LayerManager.Owner = this;
            UserControl page = createPage(pageInfo.LayerManager);
            pageInfo.UC = page;
            pageInfo.LayerManager.AddLayer(0, 0, page);
            pageInfo.Width = width;
            pageInfo.Height = height;
            tab.Tag = pageInfo;
            tab.Content = scrollViewer;

            SetPageScale(tab);
            Tabs.SelectedItem = tab;
            return page;
        }

        /// <summary>
        /// The KDT's main sheet.
        /// </summary>
        public void OpenKDTForm()
        {
            OpenDocumentPage(PageInfo.PageType.KDT, "КДТ-1", false, 953, 1225,
                layers => new Broker.KDT.KDTMain { LayerManager = layers, DataSource = fKDT });
        }

        /// <summary>
        /// The KDT's goods sheet.
        /// </summary>
        public void OpenKDTGoody()
        {
            OpenDocumentPage(PageInfo.PageType.KDTGoodys, "КДТ-2", true, 953, 600,
                layers => new Broker.KDT.KDTGoods { LayerManager = layers, DataSource = fKDT });
        }

        public void OpenKDTKTSMain()
        {
            OpenDocumentPage(PageInfo.PageType.KDTKTSMain, "КДТ/КТС-1", false, 953, 1225,
                layers => new Broker.KDTKTS.KDTKTS_Main { LayerManager = layers, DataSource = fKdtkts });
        }

        public void OpenKDTKTSGoody()
        {
            OpenDocumentPage(PageInfo.PageType.KDTKTSGoodys, "КДТ/КТС-2", true, 953, 600,
                layers => new Broker.KDTKTS.KDTGoods { LayerManager = layers, DataSource = fKdtkts });
        }

        public void OpenKDTKTSListGoodys()
        {
            OpenDocumentPage(PageInfo.PageType.KDTKTSListGoodys, "КДТ/КТС (списки товаров)", true, 927, 320,
                layers => new Broker.KDTKTS.KDTGoodsList { LayerManager = layers, DataSource = fKdtkts });
        }

        public void OpenPGCMain()
        {
            OpenDocumentPage(PageInfo.PageType.PGC, "РОП-1", false, 953, 1225,
                layers => new Broker.PGC.PGC_Main { LayerManager = layers, DataSource = fPGC });
        }

        public void OpenPGCGoody()
        {
            OpenDocumentPage(PageInfo.PageType.PGCGoodys, "РОП-2", true, 953, 600,
                layers => new Broker.PGC.PGCGoods { LayerManager = layers, DataSource = fPGC });
        }

        /// <summary>
        /// The open KDT (or KDT/KTS) goes to the trash and its tabs close, as the KTS is deleted.
        /// </summary>
        private void bDeleteKDT_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            CommonLib.Services.Metrics.Inc("dt_tools_delete_kdt");
            SaveFocusedElement();
            if (fKDT == null && fKdtkts == null)
                return;
            if (MessageBox.Show("Вы действительно хотите удалить КДТ?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
            if (fKDT != null)
            {
                fKDTAutoSaver.Stop();
                BrokerDataClasses.KDT.KDT.DeleteKDTToTrash(fKDT.ID);
                fKDT.UnregisterEventHandlersKDT();
                fKDT = null;
            }
            if (fKdtkts != null)
            {
                fKDTKTSAutoSaver.Stop();
                BrokerDataClasses.KDT.KDT.DeleteKDTToTrash(fKdtkts.ID);
                fKdtkts.UnregisterEventHandlersKDT();
                fKdtkts = null;
            }
            RemovePages(PageInfo.PageType.KDT, PageInfo.PageType.KDTGoodys, PageInfo.PageType.KDTListGoodys,
                PageInfo.PageType.KDTKTSMain, PageInfo.PageType.KDTKTSGoodys, PageInfo.PageType.KDTKTSListGoodys);
            RefreshStateButtons();
        }

        private void bDeletePGC_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            CommonLib.Services.Metrics.Inc("dt_tools_delete_pgc");
            SaveFocusedElement();
            if (fPGC == null)
                return;
            if (MessageBox.Show("Вы действительно хотите удалить РОП?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
            fPGCAutoSaver.Stop();
            BrokerDataClasses.PaymentGuaranteeCalculation.PGC.DeletePGCToTrash(fPGC.ID);
            fPGC.UnregisterEventHandlersKDT();
            fPGC = null;
            RemovePages(PageInfo.PageType.PGC, PageInfo.PageType.PGCGoodys, PageInfo.PageType.PGCListGoodys);
            RefreshStateButtons();
        }

        /// <summary>
        /// Closes the tabs of the page types, from the end; isLock is held meanwhile.
        /// </summary>
        private void RemovePages(params PageInfo.PageType[] types)
        {
            isLock = true;
            try
            {
                for (int i = Tabs.Items.Count - 1; i >= 0; i--)
                {
                    PageInfo p = (Tabs.Items[i] as DXTabItem).Tag as PageInfo;
                    if (Array.IndexOf(types, p.Type) >= 0)
                        Tabs.Items.RemoveAt(i);
                }
            }
            finally
            {
                isLock = false;
            }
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
