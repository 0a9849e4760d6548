/*
 * Hosts one statement document at a time in a tab control. The window switches between a start
 * page that lists documents and a single scaled page that edits the loaded StatementDoc. Loading
 * from the database, creating, opening from file and autosave recovery all follow the same order:
 * stop autosave and release the lock on the previous document, build a new StatementDoc, start
 * autosave, clear the tabs with isLock set, and rebuild the main page through OpenTDMain. Leaving
 * a document goes through SaveTD's yes/no/cancel prompt, and CloseDocument then brings back the
 * start page. Printing fills an HTML template by element id with HtmlAgilityPack, and the zoom
 * level kept in fScaleFactor is applied to every canvas page through a ScaleTransform.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using BrokerDataClasses;
using BrokerDataClasses.Statement;
using Core;
using HtmlAgilityPack;
using System.Threading;
using System.Diagnostics;
using System.Windows.Controls.Primitives;
using CommonLib.Services;
using DevExpress.Xpf.Printing;
using Microsoft.Win32;
using Sector.Core;

namespace Broker.Statement
{
    /// <summary>
    /// Логика взаимодействия для StatementWindow.xaml
    /// </summary>
    public partial class StatementWindow : CommonLib.Notifications.NotifiableRibbonWindow, INotifyPropertyChanged
    {
        #region class PageInfo

        /// <summary>
        /// Describes one tab: its kind, its index, the layer manager of canvas pages and the
        /// unscaled page size that SetPageScale multiplies by the zoom factor. Every tab in Tabs
        /// must carry one as its Tag, because several loops cast Tag to PageInfo and read Type
        /// without a null check.
        /// </summary>
        class PageInfo
        {
            /// <summary>
            /// Numbering starts at 1, so a freshly constructed PageInfo has Type 0, which matches
            /// no named member until Type is assigned. Only StartPage and StatementMain pages are
            /// created in this window.
            /// </summary>
            public enum PageType { GTDMain=1, DTS1, DTS2, DTS3, DTS4, StartPage, GTDGoodys, KTS, KTSGoody, TD, TDGoods, StatementMain,StatementGoods }

            public PageType Type;
            public int Index;
            /// <summary>
            /// Set only for the main statement page; the start page leaves it null.
            /// </summary>
            public LayerManager LayerManager;
            /// <summary>
            /// Unscaled size in device-independent units. At a factor of 1.5 the main page's 926
            /// width becomes a canvas 1389 wide.
            /// </summary>
            public double Width;
            public double Height;
        }

        #endregion

        /// <summary>
        /// Source of the start page's document list. The personalized variant is used whenever
        /// AppData.RemoteUser is set, and the same test picks the start page control in
        /// OpenStartPage.
        /// </summary>
        StatementDataShow tds;
        /// <summary>
        /// Autosave runner bound to the statement autosave file. It is started on each newly opened
        /// document and stopped before that document is replaced, closed or deleted.
        /// DXRibbonWindow_Loaded checks the same file to offer recovery.
        /// </summary>
        BrokerDataClasses.AutoSaver fTDAutoSaveDispatcher = new BrokerDataClasses.AutoSaver(BrokerDataClasses.AppData.AutoSaveManager.Statement.AutoSaveFile);

        /// <summary>
        /// The open document, or null while only the start page is shown. RefreshStateButtons
        /// enables most document commands only when this is non-null, and several handlers rely on
        /// that instead of checking for null themselves.
        /// </summary>
        StatementDoc fData;

        /// <summary>
        /// Filter store handed to the start page control each time that control is built.
        /// </summary>
        public GridFilterStore filters;
        /// <summary>
        /// ID of the document last picked in the open dialog, used to refocus its row in the start
        /// page grid and in the dialog. Guid.Empty means nothing has been picked yet.
        /// </summary>
        public Guid LastOpenedDocument = Guid.Empty;

        /// <summary>
        /// The filter store and tds are assigned before OpenStartPage, because the start page
        /// control takes both while it is being built.
        /// </summary>
        public StatementWindow()
        {
            filters = new GridFilterStore();
            InitializeComponent();
            // Debug builds also show which database kind is in use (Sqlite or Sql Server) next to
            // the version in the title.
            if(AppData.BuildType == BuildType.Debug)
                Title = string.Format("{0} ({1}, версия: {2})", Title,(AppData.IsCatSyncEnabled() ? "Sqlite" : "Sql Server"), AppData.ShortVERSION());
            else
                Title = string.Format("{0} (версия: {1})", Title, AppData.ShortVERSION());

            tds = AppData.RemoteUser != null ? new StatementDataShowPersonalize(this) : new StatementDataShow(this);

            ribbonControl1.IsMinimized = true;

            var f = AppData.Dictionarys;
            OpenStartPage();
            RefreshStateButtons();

            AppData.Properties.SaveProperty.PropertyChanged += SaveProperty_PropertyChanged;
        }

        private void SaveProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        public StatementDoc Data { get { return fData; } }

        /// <summary>
        /// Raising LostFocus on the focused element lets a control that commits its value on focus
        /// loss write that value before a command runs. The document commands call this first, so
        /// text still being typed is included in a save, print or dialog.
        /// </summary>
        public void SaveFocusedElement()
        {
            IInputElement el = FocusManager.GetFocusedElement(this);
            if (el != null)
            {
                el.RaiseEvent(new RoutedEventArgs(LostFocusEvent));
            }
        }

        /// <summary>
        /// If a start tab already exists, it is only selected. Otherwise a new tab and start
        /// control are built, the list is refreshed, and the last opened document is focused.
        /// </summary>
        private void OpenStartPage()
        {
            foreach (DXTabItem page in Tabs.Items)
            {
                if ((page.Tag as PageInfo).Type == PageInfo.PageType.StartPage)
                {
                    Tabs.SelectedItem = page;
                    return;
                }
            }
            DXTabItem newPage = new DXTabItem();
            newPage.AllowHide = DevExpress.Utils.DefaultBoolean.True;
            newPage.Header = "Стартовая страница";
            Tabs.Items.Add(newPage);

            IDocStart page1;

            // Picks the control with the same RemoteUser test that chose tds in the constructor.
            if (AppData.RemoteUser == null)
                page1 = new ucStart(filters);
            else
                page1 = new ucStartPersonalize(filters);
            // The data source is assigned before the grid state is reset and the statement mode is
            // set on the new control.
            page1.DataSource = tds;
            page1.ResetGridState();
            page1.SetStatementMode();
            PageInfo pageInfo = new PageInfo();
            pageInfo.Type = PageInfo.PageType.StartPage;
            pageInfo.Index = 0;
            newPage.Content = page1;
            newPage.Tag = pageInfo;
            // Refreshing after DataSource is set fills DocList before the search below looks for
            // LastOpenedDocument.
            tds.Refresh();

            #region BUG 3588 Select Document
            // Linear search by ID. The row is focused only when the grid's view is a TableView,
            // and the search stops at the first match.
            if (LastOpenedDocument !=Guid.Empty)
            {
                for (int i = 0; i < page1.DataSource.DocList.Count; i++)
                {
                    if (page1.DataSource.DocList[i].ID == LastOpenedDocument)
                    {
                        TableView view = page1.GridDocuments.View as TableView;
                        if (view != null)
                            view.FocusedRow = page1.DataSource.DocList[i];
                        break;
                    }
                }
            }
            #endregion
            // The currency window belongs to the open document, so it is closed whenever the start
            // page is opened.
            if(fCurrencyWindow != null)
                fCurrencyWindow.Close();
        }


        /// <summary>
        /// Re-entrancy guard for page_IsVisibleChanged. It is set while the handler runs and around
        /// Tabs.Items.Clear in the load and delete paths, so the handler's save and close logic is
        /// skipped while tabs are being removed in code.
        /// </summary>
        bool isLock = false;

        /// <summary>
        /// Attached only to the main statement tab. When a tab becomes hidden while the tab control
        /// is still shown, the tab is made visible again, and the action depends on the selected
        /// tab: a start page saves its grid state, and the statement page tries to close the
        /// document. If the close is refused, the page is selected again once the dispatcher is
        /// idle.
        /// </summary>
        void page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Tabs.IsVisible && !((bool)e.NewValue))
            {
                DXTabItem page = Tabs.SelectedItem as DXTabItem;
                PageInfo pageInfo = null;
                if (page != null)
                {
                    // Reads the selected tab rather than sender, so the page kind comes from
                    // whatever is currently selected.
                    pageInfo = ((DXTabItem)Tabs.SelectedItem).Tag as PageInfo;
                }
                if (pageInfo != null && !isLock)
                {
                    isLock = true;
                    ((DXTabItem)sender).Visibility = Visibility.Visible;
                    try
                    {
                        switch (pageInfo.Type)
                        {
                            
                            case PageInfo.PageType.StartPage:
                                SaveStartPageState(page);
                                break;
                            case PageInfo.PageType.StatementMain:
                                // CloseDocument returns true only after the document was released
                                // and the start page rebuilt. In that case the reselect below is
                                // skipped, and finally still clears isLock.
                                if (CloseDocument())
                                    return;
                                // Setting null first forces a real selection change even when page
                                // is already the selected item.
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                                {
                                    Tabs.SelectedItem = null;
                                    Tabs.SelectedItem = page; // Set main page
                                }));
                                break;

                        }
                    }
                    finally
                    {
                        isLock = false;
                    }
                }
            }
        }

        /// <summary>
        /// Saves the start grid state before the tabs are discarded, because clearing removes the
        /// control that holds it.
        /// </summary>
        private void CloseAll()
        {
            SaveStartPageState();
            Tabs.Items.Clear();
        }

        /// <summary>
        /// Requires fData to be non-null, since the header and layer data come from it. An existing
        /// statement tab is only selected and rescaled. Otherwise all tabs are replaced by one tab
        /// holding a ScrollViewer, then a Canvas, then a MainStatement layer.
        /// </summary>
        public void OpenTDMain()
        {
            foreach (DXTabItem page in Tabs.Items)
            {
                if ((page.Tag as PageInfo).Type == PageInfo.PageType.StatementMain)
                {
                    Tabs.SelectedItem = page;
                    SetPageScale(page);
                    return;
                }
            }
            SaveStartPageState();
            Tabs.Items.Clear();
            DXTabItem newPage = new DXTabItem();
            // Only this tab kind reacts to being hidden; see page_IsVisibleChanged.
            newPage.IsVisibleChanged += page_IsVisibleChanged;
            newPage.AllowHide = DevExpress.Utils.DefaultBoolean.False;
            newPage.Header = fData.HeaderName;
            Tabs.Items.Add(newPage);
            ScrollViewer scrollViewer = new ScrollViewer();
            // The scroll viewer's Tag mirrors the current zoom factor, and SetPageScale updates it
            // on every rescale.
            scrollViewer.Tag = fScaleFactor;
            scrollViewer.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            scrollViewer.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            scrollViewer.HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
            scrollViewer.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
            Canvas pageContainer = new Canvas();
            // Placeholder height until SetPageScale below sets the real scaled size.
            pageContainer.Height = 10;
            scrollViewer.Content = pageContainer;
            PageInfo pageInfo = new PageInfo();
            pageInfo.Type = PageInfo.PageType.StatementMain;
            pageInfo.Index = 0;
            pageInfo.LayerManager = new LayerManager(pageContainer);
            pageInfo.LayerManager.Owner = this;
            MainStatement page1 = new MainStatement();
            pageInfo.LayerManager.AddLayer(0, 0, page1, null);
            page1.fLayerManager = pageInfo.LayerManager;
            page1.DataSource = fData;
            page1.Tag = fData;
            page1.Scroll = scrollViewer;
            newPage.Tag = pageInfo;
            // Unscaled page size. At 75% zoom the canvas becomes 694.5 × 1101.
            pageInfo.Width = 926;
            pageInfo.Height = 1468;
            newPage.Content = scrollViewer;

            page1.gNumber1.Focus();
            SetPageScale(newPage);

            // Documents with VerObject below 2 get their currency list reloaded. A failure here is
            // ignored, so the document still opens.
            if (fData.VerObject < 2)
            {
                try
                {
                    fData.ReloadCurrency();
                }
                catch (Exception){}
            }

            // Queued at ApplicationIdle so the currency window opens after the new page has been
            // laid out.
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                ShowCurrency();
            }));

            
        }

        /// <summary>
        /// The previous document is released in a fixed order: stop autosave, close its lock, and
        /// unhook its saving handlers. Only then is the new one loaded. PropertyChanged is
        /// subscribed before Load, so header and currency changes raised while loading already
        /// reach this window.
        /// </summary>
        public void LoadTD(Guid id)
        {
            if (fData != null)
            {
                fTDAutoSaveDispatcher.Stop();
                DocLocker.Close(fData.ID, DocumentType.StatementDoc);
                DoUnlinkSavingHandlers(fData);
            }
            fData = new StatementDoc();
            fData.PropertyChanged += new PropertyChangedEventHandler(Data_PropertyChanged);
            fData.ID = id;
            // IsDataLoading stays true only for the duration of Load and is cleared before
            // autosave starts watching the document.
            fData.IsDataLoading = true;
            fData.Load();
            
            // The document is read-only unless its stored owner equals the current user. SaveTD
            // then offers to save changes into a new document instead.
            fData.IsReadOnly = !fData.UserID.Equals(AppData.UserID);
            fData.IsDataLoading = false;
            fTDAutoSaveDispatcher.Start(fData);
            SaveStartPageState();
            // isLock suppresses page_IsVisibleChanged while the old tabs are removed.
            isLock = true;
            Tabs.Items.Clear();
            isLock = false;
            OpenTDMain();
            // OpenTDMain already added the statement tab; this loop selects it.
            foreach (DXTabItem page in from DXTabItem p in Tabs.Items where (p.Tag as PageInfo).Type == PageInfo.PageType.StatementMain select p)
            {
                Tabs.SelectedItem = page;
            }
            RefreshStateButtons();
            // Linked after the page is built, and unlinked by DoUnlinkSavingHandlers the next time
            // the document is replaced.
            DoLinkSavingHandlers(fData);
            // Only database loads are recorded in the recent documents list; LoadTDFromFile does
            // not record.
            AppData.LastDocumentsList.Record(fData);
        }



        /// <summary>
        /// Returns false only when the user picks Cancel. True means the caller may go on to
        /// replace or drop the current document. With showdialog false, a writable document is
        /// saved without asking, but a read-only one still goes through the prompt when it has
        /// changes.
        /// </summary>
        public bool SaveTD(bool showdialog = true)
        {
            if (fData != null)
            {
                // Checked before any save, so the prompt appears only when there are pending
                // changes. An unchanged document returns true at once.
                bool isNeedSave = fData.isNeedSave();
                if (!showdialog && !fData.IsReadOnly)
                {
                    fData.Save();
                    return true;
                }
                string saveMessage;
                if (fData.IsReadOnly)
                    saveMessage = "Открытый документ имеет аттрибут \"только чтение\". Хотите создать новый документ и сохранить в него изменения?";
                else
                    saveMessage = "Сохранить документ?";
                if (isNeedSave)
                {
                    switch (MessageBox.Show(saveMessage, "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
                    {
                        case MessageBoxResult.Yes:
                            // A writable document is saved in place. A read-only one has its lock
                            // on the original ID closed first and is then written as a new
                            // document through SaveAs.
                            if (!fData.IsReadOnly)
                                fData.Save();
                            else
                            {
                                DocLocker.Close(fData.ID, DocumentType.StatementDoc);
                                fData.SaveAs();
                            }
                            return true;
                        // No drops the changes but still lets the caller proceed; any other
                        // result, and having no document at all, also returns true.
                        case MessageBoxResult.No:
                            return true;
                        case MessageBoxResult.Cancel:
                            return false;
                    }
                }
                else
                    return true;
            }
            return true;
        }

        /// <summary>
        /// Does nothing if the user cancels the save prompt. Otherwise the current document is
        /// released in the same order as in LoadTD, and a fresh document in Design state is built
        /// from defaults. The document type defaults to Usual when none is given.
        /// </summary>
        public void NewTD(StatementDocType? docType = null)
        {
            Metrics.Inc("Zayavlenie_new");
            if (!SaveTD(true))
                return;
            if (fData != null)
            {
                fTDAutoSaveDispatcher.Stop();
                DocLocker.Close(fData.ID, DocumentType.StatementDoc);
                
                DoUnlinkSavingHandlers(fData);
            }
            fData = new StatementDoc();
            fData.DocumentType = (docType == null) ? (int)(StatementDocType.Usual) : (int)docType;
            fData.DocType = (int)DocState.Design;
            fData.PropertyChanged += new PropertyChangedEventHandler(Data_PropertyChanged);
            fData.LoadDefaults();
            // No Load call happens here, so the loading flag is simply cleared before autosave
            // starts.
            fData.IsDataLoading = false;
            fTDAutoSaveDispatcher.Start(fData);
            SaveStartPageState();
            isLock = true;
            Tabs.Items.Clear();
            isLock = false;
            OpenTDMain();
            RefreshStateButtons();
            DoLinkSavingHandlers(fData);
            fData.ReloadCurrency();
        }

        /// <summary>
        /// A HeaderName change is copied to the statement tab's header. A CurrencyList change is
        /// pushed into the open currency window, and G9 is then recalculated.
        /// </summary>
        void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HeaderName")
                for (int i = 0; i < Tabs.Items.Count; i++)
                {
                    foreach (DXTabItem page in Tabs.Items)
                    {
                        if ((page.Tag as PageInfo).Type == PageInfo.PageType.StatementMain)
                        {
                            page.Header = fData.HeaderName;
                        }
                    }
                }
            if (e.PropertyName == "CurrencyList")
            {
                // Works on a local copy because fCurrencyWindow_Closed can set the field to null.
                var f = fCurrencyWindow;
                if (f != null)
                {
                    f.DataSource = fData.CurrencyList.List;
                    f.RefreshCurrency();
                }

                fData?.CalcG9();
            }
        }

        /// <summary>
        /// Save As needs the selected tab to be a statement page, and Print needs some tab to be
        /// selected. The other buttons only need an open document.
        /// </summary>
        private void RefreshStateButtons()
        {
            DXTabItem page = Tabs.SelectedItem as DXTabItem;

            bSave.IsEnabled = (fData != null);
            bSaveAs.IsEnabled = (fData != null) && (page != null) && (page.Tag is PageInfo) && (((PageInfo)page.Tag).Type == PageInfo.PageType.StatementMain || ((PageInfo)page.Tag).Type == PageInfo.PageType.StatementGoods);
            bSaveToFile.IsEnabled = (fData != null);
            bPrint.IsEnabled = (fData != null) && (page != null);
            bDeleteDocument.IsEnabled = (fData != null);
            bSaveAsTemplate.IsEnabled = (fData != null);
            bDocOptions.IsEnabled = (fData != null);
            bNR.IsEnabled = (fData != null);
        }

        /// <summary>
        /// Only statement pages save; with the start page selected, this does nothing. A selected
        /// tab without a PageInfo raises an exception. After saving, the autosave data is cleared,
        /// so recovery is not offered for work that is already stored.
        /// </summary>
        private void bSave_ItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("st_tools_save");
            SaveFocusedElement();
            DXTabItem page = Tabs.SelectedItem as DXTabItem;
            if (page != null)
            {
                PageInfo pageInfo = page.Tag as PageInfo;
                if (pageInfo == null)
                {
                    throw new Exception("Не задан PageInfo для страницы");
                }
                switch (pageInfo.Type)
                {

                    case PageInfo.PageType.StatementMain:
                    case PageInfo.PageType.StatementGoods:
                        SaveTD(false);
                        fTDAutoSaveDispatcher.ClearAutoSaveData();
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
        /// fData is used without a null check; the button is disabled while no document is open. A
        /// new document must be saved before printing, and choosing OK saves it with SaveTD(false).
        /// </summary>
        private void bPrint_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            if (fData.IsNew)
            {
                if (MessageBox.Show(this, "Перед печатью необходимо сначала сохранить документ. Сохранить документ?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    SaveTD(false);
                else return;
            }

            DXTabItem page = Tabs.SelectedItem as DXTabItem;
            if (page == null) return;

            PageInfo pageInfo = page.Tag as PageInfo;

            if (pageInfo == null) return;
            switch (pageInfo.Type)
            {
                case PageInfo.PageType.StatementMain:
                case PageInfo.PageType.StatementGoods:
                    Metrics.Inc("st_tools_print");
                    Print();
                    break;
            }
        }

        /// <summary>
        /// Sets the wait cursor, then runs an empty Background-priority Invoke so pending
        /// higher-priority dispatcher work, including rendering, runs and the cursor shows before
        /// the template work starts.
        /// </summary>
        private void Print()
        {
            Cursor = Cursors.Wait;
            if (Application.Current != null)
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
            StatementReport report;
            try
            {
                //Print

                var path = Core.FileUtils.GetPath() + "Templates\\Zayavlenie.html";

                HtmlDocument htmlDocument = new HtmlDocument();
                // The template is read from Templates\Zayavlenie.html under the application path.
                // It must contain every element id used below, because HtmlAgilityPack returns
                // null for a missing id and the InnerHtml assignment would then throw.
                htmlDocument.Load(path, System.Text.Encoding.UTF8);



                //Input
                htmlDocument.GetElementbyId("Header_text").InnerHtml = fData.DocumentResolution ?? "";
                htmlDocument.GetElementbyId("Title_text").InnerHtml = fData.DocumentName ?? "";
                // An empty Number1 is printed as a run of non-breaking spaces, so the field keeps
                // its blank width on paper.
                htmlDocument.GetElementbyId("gNumber1").InnerHtml = (!string.IsNullOrEmpty(fData.Number1)) ? fData.Number1 : "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
                // The date is written as two-digit day, month and year with no separators.
                htmlDocument.GetElementbyId("gNumber2").InnerHtml = fData.Date.ToString("ddMMyy");
                htmlDocument.GetElementbyId("gNumber3").InnerHtml = (!string.IsNullOrEmpty(fData.Number2))? fData.Number2 :  "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
                htmlDocument.GetElementbyId("g1").InnerHtml = fData.G1 == null ? "" : fData.G1;
                htmlDocument.GetElementbyId("g2").InnerHtml = fData.G2 == null ? "" : fData.G2;
                htmlDocument.GetElementbyId("g3").InnerHtml = fData.G3 == null ? "" : fData.G3;
                htmlDocument.GetElementbyId("g4").InnerHtml = fData.G4 == null ? "" : fData.G4;
                htmlDocument.GetElementbyId("g5").InnerHtml = fData.G5 == null ? "" : fData.G5;
                // A G6_inoutInx value of 1 prints the import wording; any other value prints the
                // export wording.
                htmlDocument.GetElementbyId("g6_inout").InnerHtml = fData.G6_inoutInx == 1 ? "ввозимых" : "вывозимых";
                htmlDocument.GetElementbyId("g6").InnerHtml = fData.G6 == null ? "" : fData.G6;
                htmlDocument.GetElementbyId("g7").InnerHtml = fData.G7 == null ? "" : fData.G7;


                // Goods rows are appended to the g8Table element and numbered from 1.
                FillTable(fData.G8, htmlDocument);


                // The totals row is added only when at least one total field is non-zero or
                // non-empty. It is built as a temporary StatementGoody and passed position -1, so
                // its number cell stays blank.
                if (fData.QtyMain != 0 || fData.QtyDop != 0 || !String.IsNullOrEmpty(fData.EdIzmDop) || fData.Cost != 0 ||
                    !String.IsNullOrEmpty(fData.CurrencyCode))
                {
                    HtmlNode AppendtoTable = htmlDocument.GetElementbyId("g8Table");

                    StatementGoody product = new StatementGoody();
                    product.Name = "Итого:";
                    product.QtyMain = fData.QtyMain;
                    product.QtyDop = fData.QtyDop;
                    product.EdIzmDop = fData.EdIzmDop;
                    product.Cost = fData.Cost;
                    product.CurrencyCode = fData.CurrencyCode;

                    HtmlNode row = CreateRow(product, htmlDocument, -1);

                    AppendtoTable.AppendChild(row);
                }

                // A default (zero) G9 prints nothing; any other value is followed by the tenge
                // currency word.
                htmlDocument.GetElementbyId("g9").InnerHtml = (fData.G9 == default) ? "" : fData.G9.ToString() + " теңге";
                // An empty G10 prints an underline to be filled in by hand.
                htmlDocument.GetElementbyId("g10").InnerHtml = (!string.IsNullOrEmpty(fData.G10)) ? fData.G10 : "_______________________________________________________";

                htmlDocument.GetElementbyId("g11").InnerHtml = fData.G11 == null ? "" : fData.G11;
                htmlDocument.GetElementbyId("g12").InnerHtml = fData.G12 == null ? "" : fData.G12;

                htmlDocument.GetElementbyId("gDate").InnerHtml = fData.Date.ToString("dd.MM.yyyy г.");



                // The filled document is serialized to a string for StatementReport. The finally
                // block restores the arrow cursor even if loading the template fails, and the
                // preview is reached only when the report was built.
                StringWriter sw = new StringWriter();

                htmlDocument.Save(sw);
                var html = sw.ToString();

                report = new StatementReport(html);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }

            PrintHelper.ShowPrintPreview(this, report);
        }
        /// <summary>
        /// Appends one row per goods item, with positions 1 to Count; an empty list adds no rows.
        /// </summary>
        private void FillTable(BindingList<StatementGoody> list,HtmlDocument htmlDocument)
        {
            
            
            HtmlNode tableElement =  htmlDocument.GetElementbyId("g8Table");
            for (int i = 0; i < list.Count; i++)
            {
                HtmlNode row = CreateRow(list[i], htmlDocument, i + 1);
                tableElement.AppendChild(row);
            }                

        }


        /// <summary>
        /// Builds nine cells in a fixed order: position, name, Tnved, main quantity, extra
        /// quantity, extra unit, cost, currency code and comment. This order is the printed column
        /// order. Null strings and zero numbers print as empty cells.
        /// </summary>
        private HtmlNode CreateRow(StatementGoody product, HtmlDocument htmlDocument,int position)
        {
            HtmlNode tr = htmlDocument.CreateElement("tr");


            #region Number
            HtmlNode td = htmlDocument.CreateElement("td");
            td.Attributes.Add("align", "center");
            td.Attributes.Add("valign", "top");

            HtmlNode span = htmlDocument.CreateElement("span");
            // A position of -1 marks the totals row and leaves the number cell empty.
            span.InnerHtml = position == -1 ? "" : position.ToString();
            td.AppendChild(span);
            tr.AppendChild(td);
            #endregion


            #region name
            td = htmlDocument.CreateElement("td");


            td.Attributes.Add("align", "center");
            td.Attributes.Add("valign", "top");

            span = htmlDocument.CreateElement("span");
            span.InnerHtml = product.Name == null ? "" : product.Name;

            td.AppendChild(span);
            tr.AppendChild(td);

            #endregion


            #region Tnved
            td = htmlDocument.CreateElement("td");


            td.Attributes.Add("align", "center");
            td.Attributes.Add("valign", "top");

            span = htmlDocument.CreateElement("span");
            span.InnerHtml = product.Tnved == null ? "" : product.Tnved;
            td.AppendChild(span);
            tr.AppendChild(td);
            #endregion


            #region QtyMain
            td = htmlDocument.CreateElement("td");


            td.Attributes.Add("align", "center");
            td.Attributes.Add("valign", "top");

            span = htmlDocument.CreateElement("span");
            span.InnerHtml = product.QtyMain == 0 ? "" : product.QtyMain.ToString();
            td.AppendChild(span);
            tr.AppendChild(td);
            #endregion


            #region QtyDop
            td = htmlDocument.CreateElement("td");


            td.Attributes.Add("align", "center");
            td.Attributes.Add("valign", "top");

            span = htmlDocument.CreateElement("span");
            span.InnerHtml = product.QtyDop == 0 ? "" : product.QtyDop.ToString();
            td.AppendChild(span);
            tr.AppendChild(td);
            #endregion


            #region EdIzmDop
            td = htmlDocument.CreateElement("td");


            td.Attributes.Add("align", "center");
            td.Attributes.Add("valign", "top");

            span = htmlDocument.CreateElement("span");
            span.InnerHtml = product.EdIzmDop == null ? "" : product.EdIzmDop;
            td.AppendChild(span);
            tr.AppendChild(td);
            #endregion


            #region Cost
            td = htmlDocument.CreateElement("td");


            td.Attributes.Add("align", "center");
            td.Attributes.Add("valign", "top");

            span = htmlDocument.CreateElement("span");
            // Cost is printed with two decimals using the current culture, for example 1234.5
            // becomes 1234.50 with the culture's decimal separator.
            span.InnerHtml = product.Cost == 0 ? "" : product.Cost.ToString("0.00");

            td.AppendChild(span);
            tr.AppendChild(td);
            #endregion


            #region CurrencyCode
            td = htmlDocument.CreateElement("td");


            td.Attributes.Add("align", "center");
            td.Attributes.Add("valign", "top");

            span = htmlDocument.CreateElement("span");
            span.InnerHtml = product.CurrencyCode == null ? "" : product.CurrencyCode;
            td.AppendChild(span);
            tr.AppendChild(td);
            #endregion


            #region Comment
            td = htmlDocument.CreateElement("td");


            td.Attributes.Add("align", "center");
            td.Attributes.Add("valign", "top");

            span = htmlDocument.CreateElement("span");
            span.InnerHtml = product.Comment == null ? "" : product.Comment;
            td.AppendChild(span);
            tr.AppendChild(td);
            #endregion

            return tr;
        }

        private void bNew_ItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("st_tools_new");
            SaveFocusedElement();
            NewTD();
        }

        /// <summary>
        /// Only Yes runs SaveAs; No and Cancel both leave the document as it is.
        /// </summary>
        private void bSaveAs_ItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("st_tools_save_as");
            SaveFocusedElement();
            if (fData != null)
            {
                if (MessageBox.Show(this, "Сохранить заявление как?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    fData.SaveAs();
            }
        }

        /// <summary>
        /// The suggested file name combines the document's number ID with the short application
        /// version; files use the st3 extension.
        /// </summary>
        private void bSaveToFile_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "*.st3|*.st3";
            sfd.FileName = fData.GetNumID() + "_" + AppData.ShortVERSION();
            if (sfd.ShowDialog() == true)
            {
                Metrics.Inc("st_tools_save_to_file");
                fData.SaveToFile(sfd.FileName);
                RefreshStateButtons();
            }
        }

        private void bOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("st_tools_open");
            SaveFocusedElement();
            OpenTD();
        }

        /// <summary>
        /// The dialog receives the open document's ID, or Guid.Empty when none is open, and the
        /// last opened document is preselected. Picking the document that is already open does
        /// nothing. Otherwise the current document goes through the save prompt and is replaced
        /// either by a copy or by the selected document itself.
        /// </summary>
        public void OpenTD()
        {
            OpenStatementDocWindow openDlg = new OpenStatementDocWindow(fData == null ? Guid.Empty : fData.ID);
            openDlg.Owner = this;
            #region BUG 3588 Select Document
            if (openDlg.DocList != null)
            {
                if (LastOpenedDocument != Guid.Empty)
                {
                    for (int i = 0; i < openDlg.DocList.Count; i++)
                    {
                        if (openDlg.DocList[i].ID == LastOpenedDocument)
                        {
                            openDlg.view.FocusedRow = openDlg.DocList[i];
                            break;
                        }
                    }
                }
            }
            #endregion
            if (openDlg.ShowDialog() == true)
            {
                if (TDAlreadyOpened(openDlg.SelectedDocument.ID))
                    return;
                if (SaveTD(true))
                {
                    if (openDlg.IsCreateCopy)
                        CreateCopy(openDlg.SelectedDocument.ID);
                    else
                        LoadTD(openDlg.SelectedDocument.ID);
                    // Remembered only after a successful open, so the next open dialog and the
                    // start page focus this row.
                    LastOpenedDocument = openDlg.SelectedDocument.ID;
                    RefreshStateButtons();
                }
            }
        }

        /// <summary>
        /// Compares only against the single open document; returns false when none is open.
        /// </summary>
        public bool TDAlreadyOpened(Guid id)
        {
            if (fData != null)
            {
                if (fData.ID == id)
                    return true;
            }
            return false;
        }

        private void bOpenFromFile_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = "*.st3|*.st3";
            if (ofd.ShowDialog() == true)
            {
                Metrics.Inc("st_tools_open_from_file");
                if (SaveTD(true))
                {
                    LoadTDFromFile(ofd.FileName);
                    RefreshStateButtons();
                }
            }
        }

        /// <summary>
        /// Follows the same release-and-rebuild order as LoadTD. A regular file open treats the
        /// content as a new document: the ID is cleared, it is made writable and owned by the
        /// current user. Recovery keeps the stored ID and owner, so a document owned by someone
        /// else reopens read-only.
        /// </summary>
        public void LoadTDFromFile(string fileName, bool isRecovery = false)
        {
            if (fData != null)
            {
                fTDAutoSaveDispatcher.Stop();
                DocLocker.Close(fData.ID, DocumentType.StatementDoc);

                DoUnlinkSavingHandlers(fData);
            }
            fData = new StatementDoc();
            fData.PropertyChanged += new PropertyChangedEventHandler(Data_PropertyChanged);
            fData.IsDataLoading = true;
            fData.LoadFromFile(fileName);
            fData.IsDataLoading = false;
            if (!isRecovery)
            {
                fData.ID = Guid.Empty;
                fData.IsReadOnly = false;
                fData.UserID = AppData.UserID;
            }
            else
                fData.IsReadOnly = !fData.UserID.Equals(AppData.UserID);
            fTDAutoSaveDispatcher.Start(fData);
            SaveStartPageState();
            isLock = true;
            Tabs.Items.Clear();
            isLock = false;
            OpenTDMain();
            foreach (DXTabItem page in from DXTabItem p in Tabs.Items where (p.Tag as PageInfo).Type == PageInfo.PageType.StatementMain select p)
            {
                Tabs.SelectedItem = page;
            }
            RefreshStateButtons();
            DoLinkSavingHandlers(fData);
        }
        
        #region Zoom

        /// <summary>
        /// Raised for ScaleFactor, ScalePersent and ScaleText so bound zoom controls update.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public void DoPropertyChanged(string field)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(field));
        }

        private double fScaleFactor = 1; // Фактор масштабирования

        /// <summary>
        /// Acts only on tabs whose content is a ScrollViewer holding a Canvas, which is the
        /// statement page; the start page returns at the first check. The canvas is given the
        /// scaled size because a RenderTransform does not change layout size, so without this the
        /// scroll range would not match the enlarged page.
        /// </summary>
        public void SetPageScale(DXTabItem page)
        {
            ScrollViewer scrollViewer = page.Content as ScrollViewer;
            if (scrollViewer == null)
                return;
            Canvas pageContainer = scrollViewer.Content as Canvas;
            if (pageContainer == null)
                return;
            UIElement docPage = pageContainer.Children[0];

            if (docPage == null)
                return;
            scrollViewer.Tag = fScaleFactor;
            pageContainer.Width = ((PageInfo)page.Tag).Width * fScaleFactor;
            pageContainer.Height = ((PageInfo)page.Tag).Height * fScaleFactor;
            pageContainer.RenderTransform = new ScaleTransform(fScaleFactor, fScaleFactor);
        }

        public double ScaleFactor // Фактор масштабирования
        {
            get { return fScaleFactor; }
            // Skips everything when the value is unchanged. Otherwise it notifies all three zoom
            // properties and rescales every tab.
            set
            {
                if (fScaleFactor == value) return;
                fScaleFactor = value;
                DoPropertyChanged("ScaleFactor");
                DoPropertyChanged("ScalePersent");
                DoPropertyChanged("ScaleText");

                foreach (DXTabItem page in Tabs.Items)
                    SetPageScale(page);
            }
        }

        public string ScaleText
        {
            // Truncates toward zero, so a factor of 1.5 shows as 150%.
            get { return ((int)(ScalePersent)).ToString() + "%"; }

        }

        public double ScalePersent // Фактор масштабирования
        {
            get { return fScaleFactor * 100; }
            // Converts percent to a factor (150 becomes 1.5) through ScaleFactor, which rescales
            // the pages and skips the work when the factor is unchanged.
            set
            {
                if (fScaleFactor == value) return;
                ScaleFactor = value / 100;
                DoPropertyChanged("ScalePersent");
            }
        }

        private void bScaleMinus_Click(object sender, RoutedEventArgs e)
        {
            // Steps down only while above 75%. From 100% the steps are 90, 80 and 70, and starting
            // exactly at 75% nothing happens.
            if (ScalePersent > 75)
                ScaleFactor = ScaleFactor - 0.1;
        }

        private void bScaleAdd_Click(object sender, RoutedEventArgs e)
        {
            // Steps up only while below 200%, so from 100% ten clicks reach 200% and further
            // clicks do nothing.
            if (ScalePersent < 200)
                ScaleFactor = ScaleFactor + 0.1;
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

        private void menuItemAutoWidth_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Opens the button's own context menu, placed relative to the window.
        /// </summary>
        private void bScale_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.PlacementTarget = this;
            (sender as Button).ContextMenu.IsOpen = true;
        }
        #endregion

        /// <summary>
        /// While a document is open, the window close is cancelled and CloseDocument runs instead.
        /// The window closes only when no document is open, so after closing a document the user
        /// must close the window again.
        /// </summary>
        private void DXRibbonWindow_Closing(object sender, CancelEventArgs e)
        {
            SaveStartPageState();
            if (fData == null)
                return;
            e.Cancel = true;
            CloseDocument();
        }

        /// <summary>
        /// Returns false when no document is open or the user cancels the save prompt. On success
        /// it stops autosave, closes the lock, unhooks the handlers, clears fData, and rebuilds the
        /// start page. The start page is then selected again at idle priority, and
        /// RefreshStateButtons runs after fData is null so the document buttons become disabled.
        /// </summary>
        private bool CloseDocument()
        {
            SaveStartPageState();
            if (fData == null)
                return false;
            if (!SaveTD(true))
                return false;
            fTDAutoSaveDispatcher.Stop();
            DocLocker.Close(fData.ID, DocumentType.StatementDoc);

            DoUnlinkSavingHandlers(fData);
            fData = null;
            Tabs.Items.Clear();
            OpenStartPage();
            RefreshStateButtons();
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                Tabs.SelectedItem = null;
                Tabs.SelectedItem = Tabs.Items[0]; // Set start page
            }));
            return true;
        }

        /// <summary>
        /// Only start page controls (IDocStart) keep grid state; any other content is ignored.
        /// </summary>
        private void SaveStartPageState(DXTabItem page)
        {
            IDocStart docInfoPage = page.Content as IDocStart;
            if (docInfoPage != null)
            {
                docInfoPage.SaveGridState();
            }
        }

        /// <summary>
        /// Saves the grid state of the first start tab found; does nothing when there is none.
        /// </summary>
        private void SaveStartPageState()
        {
            for (int i = 0; i < Tabs.Items.Count; i++)
            {
                DXTabItem page = Tabs.Items[i] as DXTabItem;
                PageInfo pageInfo = null;
                if (page != null)
                {
                    pageInfo = page.Tag as PageInfo;
                }
                if (pageInfo != null && pageInfo.Type == PageInfo.PageType.StartPage)
                {
                    SaveStartPageState(page);
                    break;
                }
            }
        }

        private void bAbout_ItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("st_tools_about");
            SaveFocusedElement();
            AboutWindow infoDlg = new AboutWindow();
            infoDlg.Owner = this;
            infoDlg.ShowDialog();
        }

        private void bProperties_ItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("st_tools_properties");
            SaveFocusedElement();
            fmProperties prop = new fmProperties();
            prop.ShowDialog();
        }

        /// <summary>
        /// The default template name is the document's Proc value followed by today's date. The
        /// open document's ID, state and comment are swapped for template values only while Save
        /// runs and are put back afterwards, so the open document keeps its identity.
        /// </summary>
        private void bSaveAsTemplate_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            var dlg = new CreateTemplateWindow();
            dlg.Owner = this;
            dlg.Value = $"{fData.Proc} {DateTime.Today.ToString("dd.MM.yyyy")}";
            if (dlg.ShowDialog() == true)
            {
                Metrics.Inc("st_tools_save_as_template");
                var oldDocID = fData.ID;
                var oldDocDocType = fData.DocType;
                var oldDocComment = fData.Comment;

                fData.ID = Guid.Empty;
                fData.DocType = (int)DocState.Template;
                fData.Comment = dlg.Value;

                fData.Save();

                fData.DocType = oldDocDocType;
                fData.ID = oldDocID;
                fData.Comment = oldDocComment;
                MessageBox.Show(this, "Заявление доступно в списке шаблонов.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Loads the source through LoadTD, then detaches the result: Design state, empty ID,
        /// writable and owned by the current user. Autosave and the lock were started by LoadTD
        /// with the source's ID.
        /// </summary>
        public void CreateCopy(Guid id)
        {
            LoadTD(id);
            fData.DocType = (int)DocState.Design;
            fData.ID = Guid.Empty;
            fData.IsReadOnly = false;
            fData.UserID = AppData.UserID;
        }

        /// <summary>
        /// Does the same steps as CreateCopy; the template's own record keeps its state.
        /// </summary>
        public void CreateFromTemplate(Guid id)
        {
            LoadTD(id);
            fData.DocType = (int)DocState.Design;
            fData.ID = Guid.Empty;
            fData.IsReadOnly = false;
            fData.UserID = AppData.UserID;
        }

        /// <summary>
        /// Opens the template itself through LoadTD without changing its state or ID.
        /// </summary>
        public void LoadTemplate(Guid id)
        {
            LoadTD(id);
        }

        private void bProperties_ItemClick_1(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {

        }

        /// <summary>
        /// The usage metric is counted only when the dialog returns true.
        /// </summary>
        private void bDocOptions_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            dlgDocumentProperty dlg = new dlgDocumentProperty();
            dlg.Owner = this;
            dlg.DataSource = fData;
            bool? showResult = dlg.ShowDialog();
            if (showResult.HasValue && showResult.Value)
                Metrics.Inc("st_tools_doc_options");

        }

        /// <summary>
        /// Only the document's owner may delete it. After OK, autosave and the lock are released,
        /// the document is moved to the trash, and the tabs are cleared under isLock. The start
        /// page is then rebuilt and selected again at idle priority.
        /// </summary>
        private void bDeleteDocument_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            if (!fData.UserID.Equals(AppData.UserID))
            {
                MessageBox.Show("Невозможно удалить заявление созданное другим пользователем!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            MessageBoxResult mr = MessageBox.Show("Удалить выбранное заявление?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (mr == MessageBoxResult.OK)
            {
                Metrics.Inc("st_tools_delete_document");
                fTDAutoSaveDispatcher.Stop();
                DocLocker.Close(fData.ID, DocumentType.StatementDoc);
                StatementDoc.DeleteToTrash(fData.ID);
                isLock = true;
                Tabs.Items.Clear();
                fData = null;
                RefreshStateButtons();
                OpenStartPage();
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    Tabs.SelectedItem = null;
                    Tabs.SelectedItem = Tabs.Items[0]; // Set start page
                }));
                isLock = false;
            }
        }

        private void Tabs_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Throws when no document is open. For each goods item with a Tnved code, regulations are
        /// queried twice, for direction 1 and direction 2, and each match becomes an entry tagged
        /// with the item's 1-based number. For example, item 3 with two matches for direction 1 and
        /// one for direction 2 yields three entries numbered 3.
        /// </summary>
        private void OpenNR()
        {
            if (fData == null)
                throw new Exception("OpenNR fData = null");
            var goods = new BindingList<NRGoody>();
            for (int i = 0; i < fData.G8.Count; i++)
            {
                if (!string.IsNullOrEmpty(fData.G8[i].Tnved))
                {
                    BindingList<NonTarifRegulationItem> items = NonTarifRegulation.SelectNR(1, "", fData.G8[i].Tnved, fData.Date, true);
                    foreach (NonTarifRegulationItem item in items)
                    {
                        NRGoody nrItem = new NRGoody();
                        nrItem.NRItem = item;
                        nrItem.Goody.GoodyNumList.Add(i + 1);
                        nrItem.Goody.GoodyCode = fData.G8[i].Tnved;
                        nrItem.Direction = 1;
                        goods.Add(nrItem);
                    }
                    items = NonTarifRegulation.SelectNR(2, "", fData.G8[i].Tnved, fData.Date, true);
                    foreach (NonTarifRegulationItem item in items)
                    {
                        NRGoody nrItem = new NRGoody();
                        nrItem.NRItem = item;
                        nrItem.Goody.GoodyNumList.Add(i + 1);
                        nrItem.Goody.GoodyCode = fData.G8[i].Tnved;
                        nrItem.Direction = 2;
                        goods.Add(nrItem);
                    }
                }
            }
            (new NRWindow(goods) { Owner = this, ShowInTaskbar = false, DirectionEnabled = true, Direction = BrokerDataClasses.Direction.Import }).ShowDialog();
        }

        private void bNR_ItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("st_tools_netarifka");
            SaveFocusedElement();
            OpenNR();
        }

        /// <summary>
        /// After the trash dialog closes, the start page list is reloaded so it reflects what was
        /// done there. A reload failure shows a warning instead of propagating.
        /// </summary>
        private async void bTrash_ItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("st_tools_trash");
            SaveFocusedElement();
            TrashWindow trashWindow = new TrashWindow();
            trashWindow.Owner = this;
            trashWindow.ShowDialog();
            for (int i = 0; i < Tabs.Items.Count; i++)
            {
                DXTabItem page = Tabs.Items[i] as DXTabItem;
                PageInfo pageInfo = null;
                if (page != null)
                {
                    pageInfo = page.Tag as PageInfo;
                }
                if (pageInfo != null && pageInfo.Type == PageInfo.PageType.StartPage)
                {
                    IDocStart docInfoPage = page.Content as IDocStart;
                    if (docInfoPage != null)
                    {
                        try
                        {
                            await docInfoPage.ReloadDocuments();
                        }
                        catch (Exception)
                        {
                            MessageBox.Show(this, "Произошла ошибка при обновлении списка документов", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// If an autosave file exists, the user chooses between recovery and deletion. Recovery
        /// reopens it in recovery mode. The extra OpenTDMain call then finds the existing statement
        /// tab and only selects and rescales it.
        /// </summary>
        private void DXRibbonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ribbonControl1.AllowKeyTips = AppData.Properties.InterfaceProperty.SHOWALTTIP;

            if (BrokerDataClasses.AppData.AutoSaveManager.Statement.AutoSaveExist())
            {
                RestoreWindow dlg = new RestoreWindow();
                dlg.Owner = this;
                if (dlg.ShowDialog() == true)
                {
                    LoadTDFromFile(BrokerDataClasses.AppData.AutoSaveManager.Statement.AutoSaveFile, isRecovery: true);
                    OpenTDMain();
                }
                else
                    BrokerDataClasses.AppData.AutoSaveManager.Statement.AutoSaveDelete();
            }
        }
        /// <summary>
        /// Paired with DoUnlinkSavingHandlers. Removal with new delegate instances works because
        /// delegates compare equal by target and method.
        /// </summary>
        private void DoLinkSavingHandlers(SaveObject obj)
        {
            obj.Saving += new EventHandler(fData_Saving);
            obj.Saved += new EventHandler(fData_Saved);
        }

        private void DoUnlinkSavingHandlers(SaveObject obj)
        {
            obj.Saving -= new EventHandler(fData_Saving);
            obj.Saved -= new EventHandler(fData_Saved);
        }

        void fData_Saved(object sender, EventArgs e)
        {
        }

        void fData_Saving(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shows the user and connection text from AppData in the status bar.
        /// </summary>
        private void tSqlInfo_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as TextBlock).Text = AppData.UserInfoForStatusbar;
        }

        /// <summary>
        /// Starts the system calculator through Process.
        /// </summary>
        private void bCalc_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("st_tools_calc");
            Process p = new Process();
            ProcessStartInfo info = new ProcessStartInfo("calc");
            p.StartInfo = info;
            p.Start();
        }

        /// <summary>
        /// Throws when the instruction file is missing under Instructions\Statement.docx; otherwise
        /// it is opened with Process.Start.
        /// </summary>
        private void bInstruction_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("st_tools_instruction");
            string filename = Core.FileUtils.GetPath() + "Instructions\\Statement.docx";
            if (!File.Exists(filename))
            {
                throw new Exception($"Не найден файл \"{filename}\".");
            }
            Process.Start(new ProcessStartInfo(filename));
        }

        /// <summary>
        /// F1 reuses the instruction handler; that handler does not read its arguments, so passing
        /// null is harmless.
        /// </summary>
        private void DXRibbonWindow_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case System.Windows.Input.Key.F1:
                    bInstruction_ItemClick(null, null);
                    break;
            }
        }

        /// <summary>
        /// Returns without a window when there is no currency list. Otherwise any open currency
        /// window is closed and replaced by a new one bound to the document's list. Exceptions here
        /// are caught and not shown, so a failure leaves no window instead of breaking the caller.
        /// </summary>
        private void ShowCurrency()
        {
            try
            {
                if (fData == null || fData.CurrencyList == null || fData.CurrencyList.List == null)
                    return;
                if (fCurrencyWindow != null)
                {
                    fCurrencyWindow.Close();
                    fCurrencyWindow = null;
                }
                if (fCurrencyWindow == null)
                {
                    fCurrencyWindow = new CommonLib.FormViewMainCurrencyRate();
                    fCurrencyWindow.Title = "Курсы валют (Заявление)";
                    fCurrencyWindow.Closed += fCurrencyWindow_Closed;
                    // Reloads rates for the document's currency codes on the document date and
                    // shows the window as busy meanwhile. A local copy of the window is used
                    // because Closed can null the field while the await is pending.
                    fCurrencyWindow.RefreshCurrencyRates += async (sender, args) =>
                    {
                        if (fData == null)
                            return;
                        var currencyWindow = fCurrencyWindow;
                        if (currencyWindow == null)
                            return;
                        currencyWindow.IsBusy = true;
                        try
                        {
                            await fData.CurrencyList?.ReloadAsync(fData.CreateCurrenyCodesList(), fData.Date);
                        }
                        catch (Exception)
                        {
                            MessageBox.Show(this, "Произошла ошибка при обновлении курсов валют", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        finally
                        {
                            currencyWindow.IsBusy = false;
                        }
                    };
                }
                fCurrencyWindow.Owner = this;
                fCurrencyWindow.DataSource = fData.CurrencyList.List;
                fCurrencyWindow.Show();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The single currency window for the open document; null when none is shown.
        /// fCurrencyWindow_Closed resets it.
        /// </summary>
        private CommonLib.FormViewMainCurrencyRate fCurrencyWindow;
        void fCurrencyWindow_Closed(object sender, EventArgs e)
        {
            fCurrencyWindow = null;
        }

        private void bWinCurrencyRate_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("st_tools_currency_rate_flow_win");
            ShowCurrency();
        }

        /// <summary>
        /// Each time this window is activated, it becomes the owner of the shared dictionary
        /// windows.
        /// </summary>
        private void DXRibbonWindow_Activated(object sender, EventArgs e)
        {
            AppData.SetDictionariesOwner(this);
        }
    }
}
