/*
 * Runs the ribbon window for editing one MDP document at a time, held in fData, and shows it on
 * tabbed canvas pages. Opening, creating, copying, importing or recovering a document follows the
 * same path: stop autosave, release the document lock and unhook handlers for the old object, then
 * build a new object and start autosave on it. After that the tabs are cleared and rebuilt, main
 * page first and goods page second, so the goods page always sits at tab index 1. With no document
 * open, only the start page with the document and template grids is shown. One shared scale factor
 * sizes every canvas page, and floating summary windows follow the selected goods tab and
 * shipment.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Ribbon;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Windows.Threading;
using BrokerDataClasses.MDP;
using Core;
using Broker;
using Broker.MDP;
using BrokerDataClasses;
using CommonLib;
using Sector;
using Sector.Core;
using DevExpress.Xpf.Grid;
using System.Xml;
using System.Data.SqlClient;

namespace MDP
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DXRibbonWindow
    {
        /// <summary>
        /// Document-list source created with this window; it is assigned as the start page's
        /// DataSource, and its DocList is searched to refocus the last opened document.
        /// </summary>
        MDPInfo mds;

        /// <summary>
        /// Stored in each tab's Tag so handlers can tell which kind of page a tab holds and how
        /// large its canvas is before scaling.
        /// </summary>
        private class PageInfo
        {
            public PageType Type;
            public int Index;
            public LayerManager LayerManager;
            /// <summary>
            /// Unscaled canvas size; SetPageScale multiplies Width and Height by the scale factor.
            /// </summary>
            public double Width;
            public double Height;

            public enum PageType
            {
                MDP=1,
                MDPGoods=2,
                StartPage=3,
            }
        }

        /// <summary>
        /// Read-only view of the open document; it is null while only the start page is shown.
        /// </summary>
        public BrokerDataClasses.MDP.MDP Data
        {
            get
            {
                return fData;
            }
        }

        /// <summary>
        /// The single open document. Every load path replaces it only after stopping autosave,
        /// closing its DocLocker entry and unlinking its Saving/Saved handlers.
        /// </summary>
        private BrokerDataClasses.MDP.MDP fData;
        /// <summary>
        /// Filter state created before InitializeComponent and passed to every start page, so it
        /// carries over when the start page is rebuilt.
        /// </summary>
        public GridFilterStore filter;

        /// <summary>
        /// Created on first use and set back to null by its Closed handler, so a closed window is
        /// recreated on the next request.
        /// </summary>
        private SummaryWindow fSummaryWindow;

        /// <summary>
        /// Started on each newly loaded document and stopped before that document is replaced,
        /// deleted or closed.
        /// </summary>
        AutoSaver fMDPAutoSaveDispatcher = new AutoSaver(AppData.AutoSaveManager.MDP.AutoSaveFile);

        /// <summary>
        /// Guid.Empty means nothing has been opened through the open dialog yet, so no grid row is
        /// pre-focused.
        /// </summary>
        public Guid LastOpenedDocument = Guid.Empty;

        /// <summary>
        /// 1.0 means 100%; the plus and minus buttons step it by 0.1.
        /// </summary>
        private double fScaleFactor = 1.0;

        /// <summary>
        /// Builds the title, shows the start page and disables the document buttons, because fData
        /// is still null here.
        /// </summary>
        public MainWindow()
        {
            filter = new GridFilterStore();
            InitializeComponent();
            // Debug builds also show which storage is active, "Sqlite" or "Sql Server", chosen by
            // IsCatSyncEnabled.
            if (AppData.BuildType == BuildType.Debug)
            {
                Title = String.Format("{0} ({1}, версия: {2})", Title, AppData.IsCatSyncEnabled() ? "Sqlite" : "Sql Server", AppData.ShortVERSION());
            }
            else
            {
                Title = String.Format("{0} (версия: {1})", Title, AppData.ShortVERSION());
            }

            // mds must exist before OpenStartPage, which binds the start page grids to it.
            mds = new MDPInfo(this);
            OpenStartPage();
            AppData.Properties.SaveProperty.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(SaveProperty_PropertyChanged);
            RefreshStateButtons();
        }

        /// <summary>
        /// Forces an immediate autosave; failures while committing the focused editor are ignored
        /// so that SaveNow still runs.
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
            fMDPAutoSaveDispatcher.SaveNow();
        }

        /// <summary>
        /// Raises LostFocus on the focused element so that handlers reacting to focus loss run
        /// before the document is saved or read. Nearly every ribbon handler calls this first.
        /// </summary>
        public void SaveFocusedElement()
        {
            IInputElement focusedControl = FocusManager.GetFocusedElement(this);
            if (focusedControl != null)
            {
                focusedControl.RaiseEvent(new RoutedEventArgs(UIElement.LostFocusEvent));
            }
        }

        void SaveProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Selects and returns the first tab whose PageInfo has the given type, or null if there is
        /// none. Every tab is expected to carry a PageInfo in its Tag.
        /// </summary>
        private DXTabItem SelectExistingTab(PageInfo.PageType TabPage)
        {
            foreach (DXTabItem Tab in Tabs.Items)
            {
                if ((Tab.Tag as PageInfo).Type == TabPage)
                {
                    Tabs.SelectedItem = Tab;
                    return Tab;
                }
            }
            return null;
        }

        /// <summary>
        /// Loads the source document, then clears its ID and NumID, makes it editable and gives it
        /// to the current user, so the open object no longer carries the source's identity.
        /// </summary>
        public void CreateCopy(Guid id)
        {
            LoadMDP(id);
            // Sets the same document type id 3 that NewMDP and the file import assign.
            fData.fDocTypeID = 3;
            fData.ID = Guid.Empty;
            fData.NumID = "";
            fData.IsReadOnly = false;
            fData.UserID = AppData.UserID;
        }

        /// <summary>
        /// Same as CreateCopy but keeps the source's UserID; IsReadOnly is forced off even when
        /// LoadMDP set it for another user's document.
        /// </summary>
        public void CreateFromTemplate(Guid id)
        {
            LoadMDP(id);
            fData.fDocTypeID = 3;
            fData.ID = Guid.Empty;
            fData.NumID = "";
            fData.IsReadOnly = false;
        }

        public void LoadTemplate(Guid id)
        {
            LoadMDP(id);
        }

        /// <summary>
        /// Builds the start page tab unless one already exists, in which case SelectExistingTab
        /// just brings it to front.
        /// </summary>
        private void OpenStartPage()
        {
            if (SelectExistingTab(PageInfo.PageType.StartPage) != null)
                return;
            DXTabItem Tab = new DXTabItem();
            // Only the start page gets this handler and AllowHide, so it is the tab a user can
            // hide, and hiding removes it from Tabs.
            Tab.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            Tab.AllowHide = DevExpress.Utils.DefaultBoolean.True;
            Tab.Header = "Стартовая страница";
            Tabs.Items.Add(Tab);
            // Column setup and DataSource must be in place before ResetGridState restores the
            // saved grid layout.
            ucStart StartPage = new ucStart(filter);
            MDPInfo.CreateGridColumns(StartPage.GridDocuments);
            MDPInfo.CreateGridTemplateColumns(StartPage.GridTemplates);
            StartPage.DataSource = mds;
            StartPage.ResetGridState();
            PageInfo Info = new PageInfo();
            Info.Type = PageInfo.PageType.StartPage;
            Info.Index = 0;
            Tab.Content = StartPage;
            Tab.Tag = Info;
            // Pre-focuses the grid row of the last document opened through the dialog; if that ID
            // is no longer in DocList, no row is focused.
            if (!LastOpenedDocument.Equals(Guid.Empty))
            {
                for (int i = 0; i < StartPage.DataSource.DocList.Count; i++)
                {
                    if (StartPage.DataSource.DocList[i].ID.Equals(LastOpenedDocument))
                    {
                        if (StartPage.GridDocuments.View is TableView)
                        {
                            (StartPage.GridDocuments.View as TableView).FocusedRow = StartPage.DataSource.DocList[i];
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the start page tab changes visibility. It closes tool windows when no document
        /// is open, saves the start page grid state if it is selected, and removes the tab once it
        /// is hidden while the tab control itself is visible.
        /// </summary>
        void page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DXTabItem selectedTab = Tabs.SelectedItem as DXTabItem;
            PageInfo page = null;
            if (fData == null)
            {
                CloseToolWindows();
            }
            if (selectedTab != null)
            {
                page = (Tabs.SelectedItem as DXTabItem).Tag as PageInfo;
            }
            if (page != null && page.Type == PageInfo.PageType.StartPage)
            {
                SaveStartPageState(selectedTab);
            }
            // The Tabs.IsVisible check keeps the tab in place when it only turns invisible because
            // the whole tab control or window is hidden.
            if (Tabs.IsVisible && ((bool)e.NewValue == false))
            {
                Tabs.Items.Remove(sender);
            }
        }

        /// <summary>
        /// Closes the TNVED summary window; the finally block clears the field even if Close
        /// throws.
        /// </summary>
        private void CloseToolWindows()
        {
            if (_tnvedSummary != null)
            {
                try
                {
                    _tnvedSummary.Close();
                }
                finally
                {
                    _tnvedSummary = null;
                }
            }
        }

        /// <summary>
        /// Shows the main page of fData. If the tab already exists it is selected and rescaled
        /// only; otherwise every tab, including the start page, is cleared first, so this must run
        /// before OpenMDPGoody.
        /// </summary>
        public void OpenMDPMain()
        {
            var page = SelectExistingTab(PageInfo.PageType.MDP);
            if (page != null)
            {
                SetPageScale(page);
                return;
            }
            // The start page grid layout is saved before Tabs.Items.Clear discards that page.
            SaveStartPageState();
            Tabs.Items.Clear();

            DXTabItem Tab = new DXTabItem();
            Tab.Header = fData.HeaderName;
            Tabs.Items.Add(Tab);

            ScrollViewer sv = new ScrollViewer();
            // The ScrollViewer's Tag carries the scale in use; SetPageScale rewrites it on each
            // rescale.
            sv.Tag = fScaleFactor;
            sv.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            sv.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Canvas canvas = new Canvas();
            canvas.Height = 10;
            sv.Content = canvas;
            PageInfo Info = new PageInfo();
            Info.Type = PageInfo.PageType.MDP;
            Info.Index = 0;
            // The LayerManager draws onto this canvas, and the main view gets the same manager so
            // it can add further layers to it.
            Info.LayerManager = new LayerManager(canvas);
            Info.LayerManager.Owner = this;

            MDPMain2 vmMain = new MDPMain2();
            Info.LayerManager.AddLayer(0, 0, vmMain);
            vmMain.LayerManager = Info.LayerManager;
            vmMain.DataSource = fData;
            vmMain.Tag = fData;
            vmMain.Scroll = sv;
                   
            Tab.Tag = Info;

            // Fixed unscaled size of the main page; at scale 1.5 SetPageScale makes the canvas
            // 1429.5 by 2670.
            Info.Width = 953;
            Info.Height = 1780;

            Tab.Content = sv;
            SetPageScale(Tab);
        }

        /// <summary>
        /// Shows the goods page, adding it after the existing tabs; since OpenMDPMain clears the
        /// tabs first, in normal use this page lands at index 1, where GetMDPDopList looks for it.
        /// </summary>
        public void OpenMDPGoody()
        {
            var page = SelectExistingTab(PageInfo.PageType.MDPGoods);
            if (page != null)
            {
                SetPageScale(page);
                return;
            }
            DXTabItem Tab = new DXTabItem();
            Tab.Header = "МДП (товарная партия)";
            Tabs.Items.Add(Tab);

            ScrollViewer sv = new ScrollViewer();
            sv.Tag = fScaleFactor;
            sv.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            sv.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Canvas canvas = new Canvas();
            canvas.Height = 10;
            
            PageInfo Info = new PageInfo();
            Info.Type = PageInfo.PageType.MDPGoods;
            Info.Index = 0;
            Info.LayerManager = new LayerManager(canvas);
            Info.LayerManager.Owner = this;
            MDPDopList2 dopList = new MDPDopList2();
            // Unlike the main page, the size comes from the view itself, with 100 added to the
            // height.
            Info.Width = dopList.Width;
            Info.Height = dopList.Height + 100;
            dopList.LayerManager = Info.LayerManager;
            dopList.DataSource = fData;
            dopList.Tag = fData;
            // Shipment changes in the goods view rebind the summary window to the selected
            // shipment.
            dopList.ShipmentIndexChanged += goods_ShipmentIndexChanged;

            Info.LayerManager.AddLayer(0, 0, dopList);


            sv.Content = canvas;
            Tab.Tag = Info;
            Tab.Content = sv;

            SetPageScale(Tab);

            // Selects the goods tab; callers that build both pages set SelectedIndex back to 0
            // afterwards.
            Tabs.SelectedItem = Tab;
        }

        /// <summary>
        /// Replaces the open document with the one stored under id, rebuilds both pages and records
        /// it in the recent list. The cursor is reset in finally even when Load throws.
        /// </summary>
        public void LoadMDP(Guid id)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // The old document releases its autosave, lock and Saving/Saved handlers before
                // the reference is overwritten.
                if (fData!= null)
                {
                    fMDPAutoSaveDispatcher.Stop();
                    DocLocker.Close(fData.ID, DocumentType.MDP);
                    DoUnlinkSavingHandlers(fData);
                }
                fData = new BrokerDataClasses.MDP.MDP();
                fData.PropertyChanged += new PropertyChangedEventHandler(fData_PropertyChanged);
                fData.ID = id;
                fData.Load();
                // A document owned by another user opens read-only; SaveMDP then offers SaveAs
                // instead of Save.
                fData.IsReadOnly = !fData.UserID.Equals(AppData.UserID);
                // Autosave starts only after Load has succeeded, so a failed load never starts it
                // on this object.
                fMDPAutoSaveDispatcher.Start(fData);
                SaveStartPageState();
                // Clearing the tabs makes OpenMDPMain and OpenMDPGoody build fresh pages bound to
                // the new fData instead of selecting stale ones.
                Tabs.Items.Clear();

                OpenMDPMain();
                OpenMDPGoody();

                Tabs.SelectedIndex = 0;

                RefreshStateButtons();

                AppData.LastDocumentsList.Record(fData);
                DoLinkSavingHandlers(fData);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }


        /// <summary>
        /// Returns false only when the user cancels. With showdialog false and an editable document
        /// it saves at once without checking isNeedSave. A read-only document always goes through
        /// the prompt. When nothing needs saving, or no document is open, it returns true without
        /// asking.
        /// </summary>
        public bool SaveMDP(bool showdialog = true)
        {
            if (fData != null)
            {
                bool needSave = fData.isNeedSave();
                if (!showdialog && !fData.IsReadOnly)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    try
                    {
                        fData.Save();
                    }
                    finally
                    {
                        Mouse.OverrideCursor = null;
                    }
                    return true;
                }

                string msg;
                // For a read-only document the Yes answer creates a new document via SaveAs
                // instead of overwriting the original.
                if (fData.IsReadOnly)
                {
                    msg = "Открытый документ имеет аттрибут \"только чтение\". Хотите создать новый документ и сохранить в него изменения?";
                }
                else
                {
                    msg = "Сохранить документ?";
                }
                if (needSave)
                {
                    switch (MessageBox.Show(msg, "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
                    {
                        case MessageBoxResult.Yes:
                            Mouse.OverrideCursor = Cursors.Wait;
                            try
                            {
                                if (!fData.IsReadOnly)
                                {
                                    fData.Save();
                                }
                                else
                                {
                                    // The lock on the original ID is released before SaveAs moves
                                    // the object to a new document.
                                    DocLocker.Close(fData.ID, DocumentType.MDP);
                                    fData.SaveAs();
                                }
                            }
                            finally
                            {
                                Mouse.OverrideCursor = null;
                            }
                            return true;
                        // No discards pending changes but still returns true, so callers go on to
                        // replace the document.
                        case MessageBoxResult.No:
                            return true;
                        case MessageBoxResult.Cancel:
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Asks to save the current document; Cancel aborts before anything is touched. Then it
        /// creates an empty document and builds its pages.
        /// </summary>
        public void NewMDP()
        {
            if (!SaveMDP())
                return;
            if (fData != null)
            {
                fMDPAutoSaveDispatcher.Stop();
                DocLocker.Close(fData.ID, DocumentType.MDP);
                DoUnlinkSavingHandlers(fData);
            }
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                fData = new BrokerDataClasses.MDP.MDP();
                fData.DocTypeID = 3;
                fData.NumID = "";
                fData.PropertyChanged += new PropertyChangedEventHandler(fData_PropertyChanged);
                fMDPAutoSaveDispatcher.Start(fData);
                SaveStartPageState();
                Tabs.Items.Clear();

                OpenMDPMain();
                OpenMDPGoody();

                Tabs.SelectedIndex = 0;
                RefreshStateButtons();

                DoLinkSavingHandlers(fData);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Refreshes the ribbon buttons when the goods list changes.
        /// </summary>
        private void Goodys_ListChanged(object sender, ListChangedEventArgs e)
        {
            RefreshStateButtons();
        }

        /// <summary>
        /// Most document commands are enabled whenever a document is open; Save As additionally
        /// needs the main or goods tab selected. Handlers that use fData without a null check rely
        /// on these buttons being disabled.
        /// </summary>
        private void RefreshStateButtons()
        {
            DXTabItem selectedTab = Tabs.SelectedItem as DXTabItem;
            bTD.IsEnabled = fData != null;
            bTDGoody.IsEnabled = fData != null;
            bSave.IsEnabled = fData != null;
            bSaveAs.IsEnabled = fData != null && selectedTab != null && selectedTab.Tag is PageInfo && (((PageInfo)selectedTab.Tag).Type == PageInfo.PageType.MDP || ((PageInfo)selectedTab.Tag).Type == PageInfo.PageType.MDPGoods);
            bSaveToFile.IsEnabled = fData != null;
            bElCopy.IsEnabled = fData != null;
            bDeleteDocument.IsEnabled = fData != null;
            bSaveAsTemplate.IsEnabled = fData != null;

            bSumInfo.IsEnabled = fData != null;
            bTNVEDInfo.IsEnabled = fData != null;
        }

        /// <summary>
        /// Saves directly, without the prompt, when the main or goods tab is selected, then clears
        /// the autosave data. With the start page selected nothing happens, and a tab without
        /// PageInfo raises an exception.
        /// </summary>
        private void bSave_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            DXTabItem selectedTab = Tabs.SelectedItem as DXTabItem;
            if (selectedTab != null)
            {
                PageInfo page = selectedTab.Tag as PageInfo;
                if (page == null)
                {
                    throw new Exception("Не задан PageInfo для страницы");
                }

                switch (page.Type)
                {
                    case PageInfo.PageType.MDP:
                    case PageInfo.PageType.MDPGoods:
                        SaveMDP(false);
                        fMDPAutoSaveDispatcher.ClearAutoSaveData();
                        RefreshStateButtons();
                        break;
                }
            }
            else
            {
                MessageBox.Show("Нет документа для сохранения!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// A document with no shipments gets one empty shipment so the goods page has something to
        /// bind to.
        /// </summary>
        private void bTDGoody_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            if (fData.ShipmentInfo.Count == 0)
            {
                fData.ShipmentInfo.Add(new ShipmentInfo(fData));
            }
            OpenMDPGoody();
        }

        /// <summary>
        /// Only commits the focused editor; nothing else is done.
        /// </summary>
        private void bPrint_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
        }

        /// <summary>
        /// Saves the document, writes an XML electronic copy to the configured folder, checks it
        /// with ELFLK, shows any findings and finally starts the external send tool on the file.
        /// </summary>
        private void bElCopy_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            // A new document goes on only if the user answers Yes; SaveMDP(false) then saves
            // without a further prompt unless the document is read-only.
            if (fData.IsNew)
                if (MessageBox.Show(this, "Перед формированием электронной копии, необходимо сначала сохранить документ. Сохранить документ?", "Внимание", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;
            SaveMDP(false);

            // The folder is checked after saving, so the document is already stored when this
            // exception stops the export.
            if (!Directory.Exists(AppData.Properties.ElCopyProperty.ElCopyPath))
                throw new Exception("Не найдена папка для сохранения электронных копий. Если в настройках выбран дисковод \"A:\\\", для сохранения электронных копий, убедитесь, что дискета вставлена. Вы можете поменять папку для сохранения электронных копий в настройках, пункт \"Электронная копия\".");
            // The timestamp goes down to milliseconds (yyyyMMddHHmmssfff), and the .xml and .txt
            // files share this base name.
            string fn = String.Format("MDP_{0}", DateTime.Now.ToString("yyyyMMddHHmmssfff"));
            string str = FileUtils.GetPath(); // путь к текущей папке из которой стартанул пграмма
            string xmlTemplate = AppData.Properties.TransitionPeriodProperty.GetPathMDP();
            string fileXML = AppData.Properties.ElCopyProperty.ElCopyPath + fn + ".xml";
            string fileLog = AppData.Properties.ElCopyProperty.ElCopyPath + fn + ".txt";
            List<SaveObject> list = new List<SaveObject>();
            list.Add(fData);
            BrokerDataClasses.ElDoc.ElDocSave saver = new BrokerDataClasses.ElDoc.ElDocSave();
            saver.XMLTemplate = xmlTemplate;           
            saver.CreateDocument(list, fileXML);
            // The .txt log is written only when the saver reported errors.
            if (saver.ErrorCount > 0)
            {
                string list_error = saver.GetErorrList();
                File.WriteAllText(fileLog, list_error, Encoding.UTF8);
            }
             
            
            // The file just written is read back and passed to ELFLK.Exec, and the saver's own
            // errors are appended to those results as ERROR entries.
            string xmldata = File.ReadAllText(fileXML);
            BindingList<BrokerDataClasses.ELFunctionResult> r = AppData.ELFLK.Exec(3, xmldata);
                        
            foreach (BrokerDataClasses.ElDoc.ElDocError err_item in saver.ErrorList)
            {
                BrokerDataClasses.ELFunctionResult item = new BrokerDataClasses.ELFunctionResult();
                item.CriticalLevel = BrokerDataClasses.ELCriticalLevel.ERROR;
                item.Message = err_item.Message;
                item.GoodyNum = err_item.GoodNum;
                item.Component = err_item.Component;
                r.Add(item);
            }
            
            // The result window opens only if there is at least one result; the send tool below
            // starts either way.
            if (r != null && r.Count > 0)
            {
                BrokerDataClasses.ELFLKWindow win = new BrokerDataClasses.ELFLKWindow();
                win.Owner = this;
                win.DataSource = r;
                win.ShowDialog();
            }
            
            // Starts senddtxml.exe from the send-tool folder with the lowercased XML path in
            // quotes.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(AppData.GetSendXmlDir() + "senddtxml.exe ", "\"" + fileXML.ToLower() + "\""));
        }

        /// <summary>
        /// Same save step as bElCopy, but only writes the XML to a user-chosen file, with no check,
        /// log or send step.
        /// </summary>
        private void bElCopy_astana_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            if (fData.IsNew)
                if (MessageBox.Show(this, "Перед формированием электронной копии, необходимо сначала сохранить документ. Сохранить документ?", "Внимание", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;
            SaveMDP(false);
           
            SaveFileDialog sf = new SaveFileDialog();
            sf.Filter = "*.xml|*.xml|*.*|*.*";
            // The default name uses a dash between date and time (yyyyMMdd-HHmmssfff).
            sf.FileName = String.Format("MDP_{0}", DateTime.Now.ToString("yyyyMMdd-HHmmssfff"));
            if (sf.ShowDialog() == true)
            {
                string xmlTemplate = AppData.Properties.TransitionPeriodProperty.GetPathMDP();
                List<SaveObject> list = new List<SaveObject>();
                list.Add(fData);
                BrokerDataClasses.ElDoc.ElDocSave saver = new BrokerDataClasses.ElDoc.ElDocSave();
                saver.XMLTemplate = xmlTemplate;
                saver.CreateDocument(list, sf.FileName);
            }
        }

        private void bNew_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            NewMDP();
        }

        /// <summary>
        /// After a Yes answer, saves the open document as a new one via SaveAs; No and Cancel do
        /// nothing.
        /// </summary>
        private void bSaveAs_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            if (fData == null)
                return;
            if (MessageBox.Show(this, "Сохранить декларацию как?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    fData.SaveAs();
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
        }

        private void bSaveToFile_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            SaveFileDialog dlg = new SaveFileDialog();
            // The document number is offered as the default file name; .xd3 is the native file
            // format used here.
            dlg.FileName = fData.NumID; // Default file name
            dlg.Filter = "*.xd3|*.xd3";
            if (dlg.ShowDialog() == true)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    fData.SaveToFile(dlg.FileName, FileType.MDP);
                    RefreshStateButtons();
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
        }

        private void bOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            OpenMDP();
        }

        /// <summary>
        /// Lets the user pick a stored document and opens it or a copy of it. The current document
        /// is kept if the user cancels the save prompt or picks a document that is already open.
        /// </summary>
        public void OpenMDP()
        {
            OpenDocument dlg = new OpenDocument();
            dlg.Owner = this;
            // Pre-focuses the last opened document in the dialog's grid when it is in the list.
            if (dlg.DocList != null && !LastOpenedDocument.Equals(Guid.Empty))
            {
                for (int i = 0; i < dlg.DocList.Count; i++)
                {
                    if (dlg.DocList[i].ID.Equals(LastOpenedDocument))
                    {
                        dlg.view.FocusedRow = dlg.DocList[i];
                        break;
                    }
                }
            }
            if (dlg.ShowDialog() == true)
            {
                // Choosing the document that is already open does nothing, so it is neither
                // reloaded nor copied.
                if (MDPAlreadyOpened(dlg.SelectedDocument.ID))
                    return;
                if (SaveMDP())
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    try
                    {
                        if (dlg.IsCreateCopy)
                        {
                            CreateCopy(dlg.SelectedDocument.ID);
                        }
                        else
                        {
                            LoadMDP(dlg.SelectedDocument.ID);
                        }
                        // The ID picked in the dialog is recorded even for a copy, whose own ID is
                        // Guid.Empty.
                        LastOpenedDocument = dlg.SelectedDocument.ID;
                        RefreshStateButtons();

                        // LoadMDP has already built both tabs, so these calls find them, reapply
                        // the scale and return.
                        OpenMDPMain();
                        OpenMDPGoody();

                        Tabs.SelectedIndex = 0;
                    }
                    finally
                    {
                        Mouse.OverrideCursor = null;
                    }
                }
            }
        }

        public bool MDPAlreadyOpened(Guid id)
        {
            if (fData != null)
                if (fData.ID.Equals(id))
                    return true;
            return false;
        }

        private void bTD_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            OpenMDPMain();
        }

        /// <summary>
        /// Opens an .xd3 or .xml file as a new unsaved document, after the current one has been
        /// offered for saving.
        /// </summary>
        private void bOpenFromFile_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "*.xd3|*.xd3|*.xml|*.xml";
            if (dlg.ShowDialog() == true)
            {
                if (SaveMDP())
                {
                    LoadMDPFromFile(dlg.FileName);
                    RefreshStateButtons();
                }
            }
        }

        /// <summary>
        /// Loads a document from a file. A normal import detaches it from its stored identity (same
        /// resets as CreateCopy); a recovery load keeps the ID, number and owner from the file and
        /// sets read-only by owner.
        /// </summary>
        public void LoadMDPFromFile(string fileName, bool isRecovery = false)
        {
            if (fData != null)
            {
                fMDPAutoSaveDispatcher.Stop();
                DocLocker.Close(fData.ID, DocumentType.MDP);
                DoUnlinkSavingHandlers(fData);
            }
            
            fData = new BrokerDataClasses.MDP.MDP();
            fData.PropertyChanged += new PropertyChangedEventHandler(fData_PropertyChanged);
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // If this throws, the cursor is reset and the exception propagates, skipping
                // autosave start and the tab rebuild below.
                fData.LoadFromFile(fileName);

                if (!isRecovery)
                {
                    fData.fDocTypeID = 3;
                    fData.ID = Guid.Empty;
                    fData.NumID = "";
                    fData.IsReadOnly = false;
                    fData.UserID = AppData.UserID;
                }
                else
                {
                    fData.IsReadOnly = !fData.UserID.Equals(AppData.UserID);
                }

                DoLinkSavingHandlers(fData);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
            fMDPAutoSaveDispatcher.Start(fData);
            SaveStartPageState();
            Tabs.Items.Clear();
            
            OpenMDPMain();
            OpenMDPGoody();

            Tabs.SelectedIndex = 0;
            RefreshStateButtons();
        }

        /// <summary>
        /// Copies the document's HeaderName onto every main-page tab header when it changes.
        /// </summary>
        void fData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HeaderName" )
            {
                for(int i = 0;i < this.Tabs.Items.Count; i++)
                    foreach (DXTabItem Tab in Tabs.Items)
                    {
                        if ((Tab.Tag as PageInfo).Type == PageInfo.PageType.MDP)
                        {
                            Tab.Header = fData.HeaderName;
                        }
                    }
            }
        }

        /// <summary>
        /// Raised for ScaleFactor, ScalePersent and ScaleText whenever the scale changes.
        /// </summary>
        public event PropertyChangedEventHandler MyPropertyChanged;
        public void DoPropertyChanged(string field)
        {
            if (MyPropertyChanged != null)
                MyPropertyChanged(this, new PropertyChangedEventArgs(field));
        }

        /// <summary>
        /// Applies the current scale to one tab. Tabs whose content is not a ScrollViewer holding a
        /// Canvas, such as the start page, are skipped.
        /// </summary>
        public void SetPageScale(DXTabItem page)
        {
            ScrollViewer sv = page.Content as ScrollViewer;
            if (sv == null)
                return;
            Canvas canvas = sv.Content as Canvas;
            if (canvas == null)
                return;
            if (canvas.Children[0] == null)
                return;
            // Setting the canvas size explicitly lets the ScrollViewer scroll over the scaled
            // area, because a RenderTransform changes only drawing, not layout.
            sv.Tag = fScaleFactor;
	        canvas.Width = (page.Tag as PageInfo).Width * fScaleFactor;
            canvas.Height = (page.Tag as PageInfo).Height * fScaleFactor;
            canvas.RenderTransform = new ScaleTransform(fScaleFactor, fScaleFactor);
        }

        /// <summary>
        /// Setting a new value raises the three scale notifications and rescales every tab; setting
        /// the current value does nothing.
        /// </summary>
        public double ScaleFactor
        {
            get
            {
                return fScaleFactor;
            }
            set
            {
            	if ( fScaleFactor == value)
                    return;
                fScaleFactor = value;
                DoPropertyChanged("ScaleFactor");
                DoPropertyChanged("ScalePersent");
                DoPropertyChanged("ScaleText");
                foreach (DXTabItem page in Tabs.Items)
                {
                    SetPageScale(page);
                }
            }
        }

        /// <summary>
        /// Truncates to whole percent, e.g. a factor of 1.255 gives "125%".
        /// </summary>
        public string ScaleText
        {
            get
            {
                return ((int)ScalePersent).ToString() + "%";
            }
        }

        /// <summary>
        /// Percent view of the scale factor; setting 150 stores a factor of 1.5 through
        /// ScaleFactor.
        /// </summary>
        public double ScalePersent
        {
            get
            {
                return fScaleFactor * 100;
            }
            set
            {
            	if (fScaleFactor == value)
                    return;
                ScaleFactor = value / 100;
                DoPropertyChanged("ScalePersent");
            }
        }

        /// <summary>
        /// The check runs before the step, so one click from 80% lands at 70%.
        /// </summary>
        private void bScaleMinus_Click(object sender, RoutedEventArgs e)
        {
            if (ScalePersent > 75)
                ScaleFactor -= 0.1;
        }

        /// <summary>
        /// Likewise, one click from 190% reaches 200% and the next is refused.
        /// </summary>
        private void bScaleAdd_Click(object sender, RoutedEventArgs e)
        {
            if (ScalePersent < 200)
                ScaleFactor += 0.1;
        }

        private void menuItemScale75_Click(object sender, RoutedEventArgs e)
        {
            ScalePersent = 75;
        }

        private void menuItemScale100_Click(object sender, RoutedEventArgs e)
        {
            ScalePersent = 100;
        }

        private void menuItemScale150_Click(object sender, RoutedEventArgs e)
        {
            ScalePersent = 150;
        }

        private void menuItemScale200_Click(object sender, RoutedEventArgs e)
        {
            ScalePersent = 200;
        }

        /// <summary>
        /// Opens the scale button's context menu, anchored to the window.
        /// </summary>
        private void bScale_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.PlacementTarget = this;
            (sender as Button).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Closing with a document open does not close the window: the close is cancelled and,
        /// unless the save prompt is cancelled, the document is released and the start page is
        /// shown again. A later close with no document open goes through.
        /// </summary>
        private void DXRibbonWindow_Closing(object sender, CancelEventArgs e)
        {
            // The start page grid state is saved on every close attempt, including the final one.
            SaveStartPageState();
            if (fData == null)
                return;
            e.Cancel = true;
            if (!SaveMDP())
                return;
            fMDPAutoSaveDispatcher.Stop();
            DocLocker.Close(fData.ID, DocumentType.MDP);
            // Clearing fData here is what lets the next close attempt pass the null check above.
            fData = null;
            Tabs.Items.Clear();
            OpenStartPage();
            RefreshStateButtons();
        }

        /// <summary>
        /// Saves the grid layout if this tab holds the start page; other tabs are ignored.
        /// </summary>
        private void SaveStartPageState(DXTabItem page)
        {
            ucStart startPage = page.Content as ucStart;
            if (startPage != null)
            {
                startPage.SaveGridState();
            }
        }

        /// <summary>
        /// Saves the grid layout of the first start page tab found, if any.
        /// </summary>
        private void SaveStartPageState()
        {
            for (int i = 0; i < Tabs.Items.Count; i++)
            {
                DXTabItem page = Tabs.Items[i] as DXTabItem;
                PageInfo Info = null;
                if (page != null)
                {
                    Info = page.Tag as PageInfo;
                }
                if (Info != null && Info.Type == PageInfo.PageType.StartPage)
                {
                    SaveStartPageState(page);
                    break;
                }
            }
        }

        /// <summary>
        /// On first load, applies the key-tip setting and offers to restore a leftover autosave
        /// file.
        /// </summary>
        private void DXRibbonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ribbonControl1.AllowKeyTips = AppData.Properties.InterfaceProperty.SHOWALTTIP;
            // An autosave file that still exists at startup is offered for recovery, and it is
            // deleted whether the user accepts or declines.
            if (AppData.AutoSaveManager.MDP.AutoSaveExist())
            {
                RestoreWindow window = new RestoreWindow();
                window.Owner = this;
                if (window.ShowDialog() == true)
                {
                    // Recovery mode keeps the saved ID, number and owner; the following calls only
                    // reselect the tabs LoadMDPFromFile built.
                    LoadMDPFromFile(AppData.AutoSaveManager.MDP.AutoSaveFile, true);
                    OpenMDPMain();
                    OpenMDPGoody();
                }

                AppData.AutoSaveManager.MDP.AutoSaveDelete();
            }
        }

        /// <summary>
        /// Opens the document properties dialog on the open document.
        /// </summary>
        private void bDocOptions_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            dlgDocumentProperty window = new dlgDocumentProperty();
            window.Owner = this;
            window.DataSource = fData;
            window.ShowDialog();
        }

        /// <summary>
        /// Only the owner may delete. After confirmation the document is moved to the trash, its
        /// lock and autosave are released, and the window returns to the start page.
        /// </summary>
        private void bDeleteDocument_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            if (!fData.UserID.Equals(AppData.UserID))
            {
                MessageBox.Show("Невозможно удалить МДП созданную другим пользователем!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (MessageBox.Show("Удалить выбранный документ?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                fMDPAutoSaveDispatcher.Stop();
                DocLocker.Close(fData.ID, DocumentType.MDP);

                BrokerDataClasses.MDP.MDP.DeleteMDPToTrash(fData.ID);
                
                Tabs.Items.Clear();
                fData = null;

                RefreshStateButtons();
                OpenStartPage();
            }
        }

        /// <summary>
        /// Saves a copy of the open document under document type id 1000 with the dialog's text as
        /// comment, then restores the ID, number, type and comment so the open document keeps its
        /// own identity.
        /// </summary>
        private void bSaveAsTemplate_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            CreateTemplateWindow dlg = new CreateTemplateWindow();
            dlg.Owner = this;
            // The dialog is pre-filled with today's date in dd.MM.yyyy form.
            dlg.Value = String.Format("{0}", DateTime.Today.ToString("dd.MM.yyyy"));

            if (dlg.ShowDialog() == true)
            {
                          
                Guid currentID = fData.ID;
                string currentNum = fData.NumID;
                int currentDocTypeID = fData.DocTypeID;
                string currentComment = fData.Comment;


                fData.ID = Guid.Empty;
                fData.NumID = "";
                // ID and NumID are cleared above so this save writes a separate record rather than
                // overwriting the open document.
                fData.fDocTypeID = 1000;
                fData.Comment = dlg.Value;
                fData.Save();

                // Restoring happens only after Save returns; if Save throws, the open object keeps
                // the temporary values.
                fData.fDocTypeID = currentDocTypeID;
                fData.ID = currentID;
                fData.NumID = currentNum;
                fData.Comment = currentComment;
                
                MessageBox.Show(this, "МДП доступна в списке шаблонов.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// After the trash dialog closes, reloads the start page's document list, since restored or
        /// purged documents change it.
        /// </summary>
        private async void bTrash_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            Window window = new TrashWindow();
            window.Owner = this;
            window.ShowDialog();
            
            for (int i = 0; i < Tabs.Items.Count; i++)
            {
                DXTabItem page = Tabs.Items[i] as DXTabItem;
                PageInfo Info = null;
                if (page != null)
                {
                    Info = page.Tag as PageInfo;
                }
                if (Info != null && Info.Type == PageInfo.PageType.StartPage)
                {
                    ucStart startPage = page.Content as ucStart;
                    if (startPage != null)
                    {
                        await startPage.ReloadDocuments();
                    }
                    break;
                }
            }
        }


        /// <summary>
        /// Checks any chosen XML file with ELFLK.Exec and shows the findings, or a message when
        /// there are none.
        /// </summary>
        private void bCheckElCpoy_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "*.xml|*.xml|Все файлы (*.*)|*.*";
            if (dlg.ShowDialog() == true)
            {
                string text = File.ReadAllText(dlg.FileName);
                BindingList<BrokerDataClasses.ELFunctionResult> r = AppData.ELFLK.Exec(3, text);
                if (r.Count > 0)
                {
                    BrokerDataClasses.ELFLKWindow win = new BrokerDataClasses.ELFLKWindow();
                    win.DataSource = r;
                    win.ShowDialog();
                } 
                else
                {
                    MessageBox.Show(this, "Ошибок не обнаружено.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// Shows the summary window for the shipment selected on the goods page.
        /// </summary>
        private void bSumInfo_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            OpenSummaryWindow();
        }

        /// <summary>
        /// Creates the summary window once and then reuses it. Any exception while opening or
        /// refreshing it is ignored.
        /// </summary>
        private void OpenSummaryWindow()
        {
            try
            {
                if (fSummaryWindow == null)
                {

                    fSummaryWindow = new SummaryWindow();
                    fSummaryWindow.Owner = this;
                    fSummaryWindow.Topmost = true;
                    // The Closed handler clears the field so the next request creates a new window
                    // instead of reusing a closed one.
                    fSummaryWindow.Closed += new EventHandler(fSummaryWindow_Closed);
                    // Places the window 20 pixels from the right edge of the primary screen, 50
                    // pixels from the top.
                    fSummaryWindow.Left = SystemParameters.PrimaryScreenWidth - fSummaryWindow.Width - 20;
                    fSummaryWindow.Top = 50;
                }
                fSummaryWindow.Visibility = Visibility.Visible;
                // GetShipmentIndex returns -1 when the goods page is missing, and
                // RefreshSummaryWindow then leaves the data source unchanged.
                RefreshSummaryWindow(GetShipmentIndex());
                fSummaryWindow.Show();
                fSummaryWindow.Activate();
            }
            catch
            {
            }
        }

        private void CloseSummaryWindow()
        {
            fSummaryWindow.Close();
        }

        /// <summary>
        /// Hides the window without closing it, so it can be shown again when the goods tab is
        /// selected.
        /// </summary>
        private void HideSummaryWindow()
        {
            if(fSummaryWindow != null && fSummaryWindow.Visibility != System.Windows.Visibility.Hidden)
                fSummaryWindow.Visibility = System.Windows.Visibility.Hidden;
        }

        private void ShowSummaryWindow()
        {
            if (fSummaryWindow != null && fSummaryWindow.Visibility != Visibility.Visible)
                fSummaryWindow.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Binds the summary window to one shipment; it does nothing without a document, without a
        /// window, or for index -1.
        /// </summary>
        private void RefreshSummaryWindow(int shipmentIndex)
        {
            if (fData != null && fSummaryWindow != null && shipmentIndex > -1)
            {
                fSummaryWindow.DataSource = fData.ShipmentInfo[shipmentIndex];
            }
        }

        void fSummaryWindow_Closed(object sender, EventArgs e)
        {
            fSummaryWindow = null;
        }

        /// <summary>
        /// Finds the goods view as the first child of the canvas on tab index 1, which is where
        /// OpenMDPGoody places it after OpenMDPMain. It returns null when that tab or view is
        /// missing.
        /// </summary>
        private MDPDopList2 GetMDPDopList()
        {
            if(Tabs != null && Tabs.Items.Count > 1)
            {
                ScrollViewer sv = (Tabs.Items[1] as DXTabItem).Content as ScrollViewer;
                if(sv != null)
                {
                    Canvas canvas = sv.Content as Canvas;
                    if(canvas != null && canvas.Children.Count > 0 && canvas.Children[0] is MDPDopList2)
                    {
                        return canvas.Children[0] as MDPDopList2;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// -1 means no goods page is present.
        /// </summary>
        private int GetShipmentIndex()
        {
            MDPDopList2 dopList = GetMDPDopList();
            if(dopList != null)
            {
                return dopList.ShipmentIndex;
            }
            return -1;
        }

        /// <summary>
        /// Index 1 is the goods tab: the summary window is shown and rebound there and hidden on
        /// any other tab.
        /// </summary>
        private void Tabs_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            if(Tabs.SelectedIndex == 1)
            {
                ShowSummaryWindow();
                RefreshSummaryWindow(GetShipmentIndex());
            }
            else
                HideSummaryWindow();
        }

        private void goods_ShipmentIndexChanged(object sender, EventArgs e)
        {
            RefreshSummaryWindow(GetShipmentIndex());
        }

        /// <summary>
        /// Paired with DoUnlinkSavingHandlers; every load path links the new document and unlinks
        /// the old one, so a replaced object no longer calls into this window.
        /// </summary>
        private void DoLinkSavingHandlers(SaveObject obj)
        {
            obj.Saving += fData_Saving;
            obj.Saved += fData_Saved;
        }

        private void DoUnlinkSavingHandlers(SaveObject obj)
        {
            obj.Saving -= fData_Saving;
            obj.Saved -= fData_Saved;
        }

        void fData_Saved(object sender, EventArgs e)
        {
        }

        void fData_Saving(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the settings dialog, with no owner set.
        /// </summary>
        private void bProperties_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            fmProperties frm = new fmProperties();
            frm.ShowDialog();
        }

        /// <summary>
        /// Replaces the goods of the selected shipment with data imported from an XML file, after
        /// warning if the shipment is not empty.
        /// </summary>
        private void bImportVed_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            if (fData == null)
                return;
            // The import targets the shipment selected on the goods page; without that page there
            // is no index and an exception is raised.
            int index = GetShipmentIndex();
            if(index == -1)
            {
                throw new Exception("Не найдена товарная партия!");
            }
            ShipmentInfo shipmentInfo = fData.ShipmentInfo[index];

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "*.xml|*.xml|Все файлы (*.*)|*.*";
            dlg.DefaultExt = "*.xml|*.xml";
            if (dlg.ShowDialog() == true)
            {
                // A shipment counts as non-empty if it has more than one good, or exactly one with
                // a TNVED code. A single good with an empty code is overwritten without a warning.
                if ((shipmentInfo.Goods.Count > 1 || shipmentInfo.Goods.Count == 1 && !String.IsNullOrEmpty(shipmentInfo.Goods[0].TNVEDCode)) && MessageBox.Show(this, "Выбранная товарная партия не является пустой! Если продолжить импорт из спецификации, то текущие данные о товарах будут удалены. Продолжить?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    return;
                }

                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    MDPDopList2 dopList = GetMDPDopList();
                    // The view is moved to the first good before import, and after import it is
                    // relinked to the new first good and its count is refreshed.
                    dopList.GoodyIndex = 0;
                    fData.ImportVED(dlg.FileName, shipmentInfo);
                    dopList.DoLinkGoody(shipmentInfo.Goods[0]);
                    dopList.UpdateGoodyCount();
                    Mouse.OverrideCursor = Cursors.Arrow;
                }
                catch (Exception ex)
                {
                    Mouse.OverrideCursor = Cursors.Arrow;
                    // Import errors are reported through the error window and the cursor is set
                    // back to an arrow.
                    SendErrorWindow.ShowError("Ошибка импорта данных", ex, this);
                    return;
                }
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Fills the status bar text block with the connection and user text from AppData.
        /// </summary>
        private void tSqlInfo_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as TextBlock).Text = AppData.UserInfoForStatusbar;
        }

        /// <summary>
        /// Starts the system calculator.
        /// </summary>
        private void bCalc_ItemClick(object sender, ItemClickEventArgs e)
        {
            Process process = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo("calc");
            process.StartInfo = startInfo;
            process.Start();
        }

        /// <summary>
        /// Imports an electronic TIR carnet copy only when the XML root element's local name is
        /// CUTIR_Carnet; other files get an error message.
        /// </summary>
        private void bImportEL_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "*.xml|*.xml|*.*|*.*";
            if (dlg.ShowDialog() == true)
            {
                XmlDocument xml = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // resolved while loading.
                xml.XmlResolver = null;
                xml.Load(dlg.FileName);
                if(xml.DocumentElement.LocalName == "CUTIR_Carnet")
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    try
                    {
                        ImportELCopy(dlg.FileName);
                    }
                    finally
                    {
                        Mouse.OverrideCursor = Cursors.Arrow;
                    }
                }
                else
                {
                    MessageBox.Show(this, "Выбранный файл не является файлом электронной копии книжки МДП!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Replaces the open document with one filled from an electronic copy, as a new unsaved
        /// document with document type id 3.
        /// </summary>
        private void ImportELCopy(string elCopyFile)
        {
            if (fData != null)
            {
                fMDPAutoSaveDispatcher.Stop();
                DocLocker.Close(fData.ID, DocumentType.MDP);
                DoUnlinkSavingHandlers(fData);
            }
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                fData = new BrokerDataClasses.MDP.MDP();
                fData.DocTypeID = 3;
                fData.ImportElCopy(elCopyFile);
                // The header handler is attached only after the import, so property changes raised
                // during ImportElCopy do not reach it.
                fData.PropertyChanged += new PropertyChangedEventHandler(fData_PropertyChanged);
                // ID and NumID are cleared after the import so any identity read from the file is
                // dropped.
                fData.NumID = "";
                fData.ID = Guid.Empty;
                fMDPAutoSaveDispatcher.Start(fData);
                SaveStartPageState();
                Tabs.Items.Clear();

                OpenMDPMain();
                OpenMDPGoody();

                Tabs.SelectedIndex = 0;

                RefreshStateButtons();

                DoLinkSavingHandlers(fData);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// TNVED summary window; CloseToolWindows closes it and clears this field when a tab
        /// becomes visible with no document open.
        /// </summary>
        TNVEDSummary _tnvedSummary;

        /// <summary>
        /// Opens a new TNVED summary window for the open document on every click, assigning it to
        /// _tnvedSummary.
        /// </summary>
        private void bTNVEDInfo_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (fData == null) return;
            _tnvedSummary = new TNVEDSummary();
            _tnvedSummary.Owner = this;
            _tnvedSummary.Topmost = true;
            // Aligns it with the summary window's right edge, using a width of 291 when that
            // window is not open; on a 1920-pixel screen it is placed at 1920 - 291 - 20 = 1609.
            _tnvedSummary.Left = SystemParameters.PrimaryScreenWidth - ((fSummaryWindow != null) ? fSummaryWindow.Width : 291) - 20;
            _tnvedSummary.Top = 250;
            _tnvedSummary.fdata = fData;

            _tnvedSummary.Show();
            _tnvedSummary.Activate();
        }

        private void bDocsCheck_ItemClick(object sender, ItemClickEventArgs e)
        {
        }

        /// <summary>
        /// Each time the window is activated it becomes the owner of the shared dictionary windows.
        /// </summary>
        private void DXRibbonWindow_Activated(object sender, EventArgs e)
        {
            AppData.SetDictionariesOwner(this);
        }
    }
}
