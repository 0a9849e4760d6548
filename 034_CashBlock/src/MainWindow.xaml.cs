/*
 * Runs the main window of the act editor. It holds at most one act document in fData and shows
 * either a start page that lists documents or a single act page whose canvas can be scaled. Each
 * path that replaces the current act first goes through the SaveAct prompt where it calls it. It
 * then stops the auto-saver, releases the document lock and unhooks the save handlers for the old
 * act before building the new one, restarting auto-save and rebuilding the tabs. Ribbon handlers
 * for saving, printing, Excel and XML export, sending and sharing act on fData and on the page
 * type stored in the selected tab's Tag, and several of them report usage through
 * CashBlockMetricsService.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Text;
using System.IO;

using BrokerDataClasses;
using BrokerDataClasses.CashBlock;
using BrokerDataClasses.Service;
using System.Linq;
using System.Windows.Media;
using CommonControl;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using Broker;
using RepoLibrary;
using Sector.Core;
using System.Threading.Tasks;

namespace CashBlock
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : CommonLib.Notifications.NotifiableRibbonWindow
    {
        /// <summary>
        /// Per-tab descriptor kept in each DXTabItem's Tag. Handlers read Type to decide whether a
        /// ribbon command applies, and SetPageScale reads Width and Height as the unscaled page
        /// size.
        /// </summary>
        private class PageInfo
        {
            public enum PageType { ActMain = 1, StartPage }
            public PageType Type;
            public int Index;
            public LayerManager LayerManager;
            /// <summary>
            /// Unscaled size of the page content; SetPageScale multiplies both values by the scale
            /// factor to size the canvas.
            /// </summary>
            public double Width, Height;
        }
        /// <summary>
        /// Re-entrancy flag for page_IsVisibleChanged: while it is true, a tab that turns invisible
        /// is removed from Tabs instead of being made visible again.
        /// </summary>
        private bool isLock;
        /// <summary>
        /// Zoom factor for act pages; at 1.0 the 955 by 1100 page keeps its natural size.
        /// </summary>
        private double fScaleFactor = 1.0;
        /// <summary>
        /// Auto-saver for the current act. It is started with each new fData and stopped before
        /// fData is replaced, closed or deleted.
        /// </summary>
        private AutoSaver fActAutoSave = new AutoSaver( AppData.AutoSaveManager.ACT.AutoSaveFile);
        private CashBlockDataShow fDataShow;
        /// <summary>
        /// The single open act, or null when only the start page is shown; most ribbon handlers
        /// return early when it is null.
        /// </summary>
        private ActDoc fData;
        /// <summary>
        /// Shared store of the start page grid filter. It survives reopening of the start page
        /// unless OpenStartPage is told to clear it.
        /// </summary>
        private GridFilterStore fGridFilterStore;

        

        /// <summary>
        /// Builds the window with only the start page, clearing any stored grid filter, and sets
        /// the ribbon buttons for the state with no document.
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();

            Title = String.Format(@"{0} (версия: {1})", Title, AppData.ShortVERSION());

            fGridFilterStore = new GridFilterStore();
            fDataShow = new CashBlockDataShow(this);
            ribbonControl1.IsMinimized = true;

            // Passing false clears the stored filter, so the first start page shows the unfiltered
            // list.
            OpenStartPage(false);
            RefreshStateButtons();
        }

        private void Tabs_SelectionChanged(object sender, DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Selects the existing start page tab if there is one. Otherwise it creates the tab, binds
        /// it to fDataShow, restores or clears the stored grid filter and then refreshes the shown
        /// data.
        /// </summary>
        private void OpenStartPage(bool isSaveAllFilters=true)
        {
            foreach (DevExpress.Xpf.Core.DXTabItem tab in this.Tabs.Items)
            {
                if ((tab.Tag as PageInfo).Type == PageInfo.PageType.StartPage)
                {
                    Tabs.SelectedItem = tab;
                    return;
                }
            }
            DevExpress.Xpf.Core.DXTabItem page = new DevExpress.Xpf.Core.DXTabItem();
            page.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            page.AllowHide = DevExpress.Utils.DefaultBoolean.False;
            page.Header = "Стартовая страница";
            Tabs.Items.Add(page);
            StartWindow sw = new StartWindow(fGridFilterStore);

            sw.DataSource = fDataShow;
            if (isSaveAllFilters)
            {
                // Restoring reapplies the filter the grid had when the start page was last shown.
                sw.DocListGrid.FilterCriteria = fGridFilterStore.Filter;
            }
            else
            {
                // The store is cleared as well as the grid, so a later reopening with filters kept
                // does not bring back the old filter.
                fGridFilterStore.Filter = null;
                sw.DocListGrid.FilterCriteria = fGridFilterStore.Filter;
            }
            PageInfo info = new PageInfo();
            info.Type = PageInfo.PageType.StartPage;
            info.Index = 0;
            page.Content = sw;
            page.Tag = info;
            fDataShow.Refresh();
        }

        /// <summary>
        /// Reacts to a tab turning hidden while the tab control itself is still visible, and only
        /// when the selected tab carries a PageInfo. If isLock is false, the tab is made visible
        /// again and the previous selection is restored, so the user cannot hide it. If isLock is
        /// already set, the hidden tab is removed from Tabs instead.
        /// </summary>
        private void page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Tabs.IsVisible && !Convert.ToBoolean(e.NewValue))
            {
                DevExpress.Xpf.Core.DXTabItem previous = Tabs.SelectedItem as DevExpress.Xpf.Core.DXTabItem;
                PageInfo page = null;
                if (previous != null)
                    page = ((Tabs.SelectedItem as DevExpress.Xpf.Core.DXTabItem).Tag as PageInfo);

                if (page != null)
                {
                    if (!isLock)
                    {
                        // The flag is raised around the Visibility change because that change
                        // fires this handler again; the nested call sees isLock set and does not
                        // run the restore branch.
                        isLock = true;
                        ((DevExpress.Xpf.Core.DXTabItem)sender).Visibility = System.Windows.Visibility.Visible;
                        if (previous != null)
                            Tabs.SelectedItem = previous;
                        isLock = false;
                    }
                    else
                    {
                        Tabs.Items.Remove(sender);
                    }
                }
            }
        }

        /// <summary>
        /// The focused control is flushed first, so a pending edit reaches the current act before
        /// the save prompt.
        /// </summary>
        private void bNew_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            NewAct();
        }
        #region Open & Save
        /// <summary>
        /// Replaces the current act with a fresh one after the save prompt; answering Cancel leaves
        /// everything unchanged. The old act's auto-save, document lock and save handlers are
        /// released before fData is reassigned, because they are tied to the old object and its ID.
        /// </summary>
        public void NewAct()
        {
            if (SaveAct(true) == MessageBoxResult.Cancel)
            {
                return;
            }

            if (fData != null)
            {
                fActAutoSave.Stop();
                DocLocker.Close(fData.ID, DocumentType.Act);
                UnlinkSavingHandlers(fData);
            }
            fData = new ActDoc();
            fData.LoadDefaults();
            fActAutoSave.Start(fData);
            // All tabs, including the start page, are removed so that OpenActMain builds the act
            // tab as the only one.
            Tabs.Items.Clear();
            OpenActMain();
            RefreshStateButtons();
            LinkSavingHandlers(fData);
        }

        /// <summary>
        /// Shows the act page. An existing ActMain tab is just selected and rescaled. Otherwise all
        /// tabs are cleared and a new tab is built from a ScrollViewer holding a Canvas, a
        /// LayerManager over that canvas, and an ActDocWindow layer bound to fData.
        /// </summary>
        public void OpenActMain()
        {
            foreach (DevExpress.Xpf.Core.DXTabItem tab in this.Tabs.Items)
            {
                if ((tab.Tag as PageInfo).Type == PageInfo.PageType.ActMain)
                {
                    Tabs.SelectedItem = tab;
                    SetPageScale(tab);
                    return;
                }
            }
            Tabs.Items.Clear();

            DevExpress.Xpf.Core.DXTabItem page = new DevExpress.Xpf.Core.DXTabItem();

            page = new DevExpress.Xpf.Core.DXTabItem();
            page.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            page.AllowHide = DevExpress.Utils.DefaultBoolean.False;
            page.Header = "Акт";
            Tabs.Items.Add(page);


            ScrollViewer sv = new ScrollViewer();
            // The viewer's Tag records the applied scale, and SetPageScale updates it on every
            // rescale.
            sv.Tag = fScaleFactor;
            sv.HorizontalAlignment = HorizontalAlignment.Stretch;
            sv.VerticalAlignment = VerticalAlignment.Stretch;
            sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            Canvas c = new Canvas();
            // A placeholder height; SetPageScale replaces it with the scaled page height.
            c.Height = 10;
            sv.Content = c;

            PageInfo info = new PageInfo();
            info.Type = PageInfo.PageType.ActMain;
            info.Index = 0;
            info.LayerManager = new LayerManager(c);
            info.LayerManager.Owner = this;

            ActDocWindow aw = new ActDocWindow();
            // The act editor is placed as a layer at the canvas origin and is given a reference to
            // the same LayerManager.
            info.LayerManager.AddLayer(0, 0, aw);
            aw.LayerManager = info.LayerManager;

            aw.DataSource = fData;
            aw.Tag = fData;

            page.Tag = info;

            // Unscaled page size in device-independent units; at fScaleFactor 1.0 the canvas
            // becomes 955 by 1100.
            info.Width = 955;
            info.Height = 1100;
            page.Content = sv;
            SetPageScale(page);
        }

        /// <summary>
        /// Asks whether to keep the current act and returns the result, which callers use to abort
        /// on Cancel. With showdialog false and a writable act, it saves silently and returns Yes.
        /// A read-only act still goes through the prompt, where Yes releases the lock and calls
        /// SaveAs. With no act it returns No without asking.
        /// </summary>
        private MessageBoxResult SaveAct(bool showdialog = true)
        {
            if (fData == null) return MessageBoxResult.No;

            if (!showdialog && !fData.IsReadOnly)
            {
                fData.Save();
                return MessageBoxResult.Yes;
            }
            else
            {
                String str;
                if (fData.IsReadOnly)
                    str = "Открытый документ имеет аттрибут \"только чтение\". Хотите создать новый документ и сохранить в него изменения?";
                else
                    str = "Сохранить документ?";

                switch (MessageBox.Show(str, "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
                {
                    case MessageBoxResult.Yes:
                        if (!fData.IsReadOnly)
                        {
                            fData.Save();
                        }
                        else
                        {
                            DocLocker.Close(fData.ID, DocumentType.Act);
                            fData.SaveAs();
                        }
                        return MessageBoxResult.Yes;
                    case MessageBoxResult.No:
                        {
                            return MessageBoxResult.No;
                        }
                    case MessageBoxResult.Cancel:
                        return MessageBoxResult.Cancel;
                }
            }
            // Reached only if the message box returns something other than Yes, No or Cancel.
            return MessageBoxResult.No;
        }

        /// <summary>
        /// Raising LostFocus on the focused control lets editors that commit their value on losing
        /// focus push it into the bound data. Saves, exports and prints then see the latest input
        /// without focus actually moving.
        /// </summary>
        private void SaveFocusedElement()
        {
            IInputElement element = FocusManager.GetFocusedElement(this);
            if (element != null)
                element.RaiseEvent(new RoutedEventArgs(LostFocusEvent));
        }
        /// <summary>
        /// Subscribes to the act's Saving and Saved events. UnlinkSavingHandlers must be called on
        /// the same object before it is replaced, so the old act stops raising into this window.
        /// </summary>
        private void LinkSavingHandlers(SaveObject obj)
        {
            obj.Saving += new EventHandler(OnDataSaving);
            obj.Saved += new EventHandler(OnDataSaved);
        }
        private void UnlinkSavingHandlers(SaveObject obj)
        {
            obj.Saving -= new EventHandler(OnDataSaving);
            obj.Saved -= new EventHandler(OnDataSaved);
        }
        void OnDataSaving(object sender, EventArgs e)
        {
        }

        void OnDataSaved(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Applies fScaleFactor to an act page. RenderTransform does not change layout, so the
        /// canvas size is set explicitly to the PageInfo size times the factor; this gives the
        /// ScrollViewer the scaled extent. For example, a factor of 0.5 gives a 477.5 by 550
        /// canvas. Pages whose content is not a ScrollViewer around a Canvas are left alone.
        /// </summary>
        public void SetPageScale(DevExpress.Xpf.Core.DXTabItem page)
        {
            if (!(page.Content is ScrollViewer))
                return;
            ScrollViewer sviewer = page.Content as ScrollViewer;

            if (!(sviewer.Content is Canvas))
                return;
            Canvas canvas = sviewer.Content as Canvas;

            UIElement el = canvas.Children[0];
            if (el == null)
                return;


            sviewer.Tag = fScaleFactor;
            canvas.Width = ((PageInfo)page.Tag).Width * fScaleFactor;
            canvas.Height = ((PageInfo)page.Tag).Height * fScaleFactor;

            canvas.RenderTransform = new ScaleTransform(fScaleFactor, fScaleFactor);

        }

        /// <summary>
        /// Saves without a prompt when the act tab is selected; other page types do nothing. A
        /// selected tab without a PageInfo throws, and having no selected tab shows a message.
        /// </summary>
        private void bSave_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (fData == null) return;
            SaveFocusedElement();
            DevExpress.Xpf.Core.DXTabItem page = Tabs.SelectedItem as DevExpress.Xpf.Core.DXTabItem;
            if (page != null)
            {
                PageInfo pi = page.Tag as PageInfo;
                if (pi == null)
                    throw new Exception("Не задан PageInfo для страницы");
                switch (pi.Type)
                {

                    case PageInfo.PageType.ActMain:
                        // SaveAct(false) still shows the prompt if the act is read-only.
                        SaveAct(false);
                        RefreshStateButtons();
                        break;
                    default:
                        break;
                }
            }
            else
                MessageBox.Show("Нет документа для сохранения!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Открыт ли документ-акт с заданным id
        /// </summary>
        /// <param name="id">GUID заданного документа</param>
        /// <returns>Открыт ли документ-акт</returns>
        public bool ActAlreadyOpened(Guid id)
        {
            if (fData != null)
            {
                if (fData.ID.Equals(id))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Loads the act with the given ID from storage into a new fData, releases the previous act
        /// first, and rebuilds the act tab. The wait cursor is reset in finally, so a failed load
        /// does not leave it set.
        /// </summary>
        public void LoadAct(Guid id)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                if (fData != null)
                {
                    fActAutoSave.Stop();
                    DocLocker.Close(fData.ID, DocumentType.Act);
                    UnlinkSavingHandlers(fData);
                }
                fData = new ActDoc();
                fData.ID = id;
                fData.Load();

                // An act owned by another user opens read-only, which makes a later SaveAct offer
                // SaveAs instead of a plain save.
                fData.IsReadOnly = !fData.UserID.Equals(AppData.UserID);
                // For documents with VerObject 1, the string values of the parties and their
                // accounts are recalculated after loading.
                if (fData.VerObject == 1)
                {
                    fData.Consignee.ReCalcStringValue();
                    fData.Consignor.ReCalcStringValue();

                    fData.Buyer.TengeAccount.ReCalcStringValue();
                    fData.Buyer.ReCalcStringValue();

                    fData.Supplier.TengeAccount.ReCalcStringValue();
                    fData.Supplier.CurrencyAccount.ReCalcStringValue();
                    fData.Supplier.ReCalcStringValue();
                }
                fActAutoSave.Start(fData);

                Tabs.Items.Clear();
                OpenActMain();
                // After OpenActMain the act tab is the only tab, so index 0 selects it.
                Tabs.SelectedIndex = 0;

                RefreshStateButtons();
                LinkSavingHandlers(fData);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// With an act open, closing the window is cancelled and the act is closed instead. The
        /// user is asked to save; on any answer but Cancel, auto-save, the lock and the handlers
        /// are released, fData is cleared and the start page returns. With no act open, the window
        /// closes normally.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (fData != null)
            {
                e.Cancel = true;
                MessageBoxResult? saveResult = null;
                if (fData!=null)
                {
                    saveResult = SaveAct(true);
                    if (saveResult == MessageBoxResult.Cancel)
                        return;
                }
                fActAutoSave.Stop();
                DocLocker.Close(fData.ID, DocumentType.Act);
                UnlinkSavingHandlers(fData);
                fData = null;

                Tabs.Items.Clear();

                // Answering No passes true and keeps the stored start page filter; answering Yes
                // passes false and clears it.
                OpenStartPage(saveResult == MessageBoxResult.No);
                RefreshStateButtons();
            }
        }

        /// <summary>
        /// Loads an existing act and turns it into an unsaved copy. The ID and number are cleared,
        /// the act becomes writable and owned by the current user, and the three dates can be reset
        /// to today. The auto-saver and lock were set up inside LoadAct before the ID was cleared.
        /// </summary>
        public void CreateCopy(Guid id)
        {
            LoadAct(id);
            fData.ID = Guid.Empty;
            fData.NumID = "";
            fData.IsReadOnly = false;
            fData.UserID = AppData.UserID;
            bool isChangeDate = MessageBox.Show("Поменять дату Акта на текущую дату?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
            if (isChangeDate)
            {
                fData.ActDate = DateTime.Today;
                fData.ActsDateDone = DateTime.Today;
                fData.SignedDateDone = DateTime.Today;
            }
        }

        #endregion

        /// <summary>
        /// Sets ribbon visibility from the current state. The share page appears only while an act
        /// is open. Either the share buttons or the send buttons are shown, depending on whether
        /// the active key allows sharing; with no active key, the send buttons are shown.
        /// </summary>
        private void RefreshStateButtons()
        {
            PageShare.IsVisible = fData != null;
            if (AppData.ActiveKey != null && AppData.ActiveKey.IsAllowShare)
            {
                bSEND_DT.IsVisible = false;
                bSEND_DT_Support.IsVisible = false;
                bShareSaveToFile.IsVisible = true;
                bShare.IsVisible = true;
            }
            else
            {
                bSEND_DT.IsVisible = true;
                bSEND_DT_Support.IsVisible = true;
                bShareSaveToFile.IsVisible = false;
                bShare.IsVisible = false;
            }
        }

        private void bOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            OpenAct();
        }

        /// <summary>
        /// Lets the user pick a stored act, and does nothing further if it is already the open one.
        /// Otherwise the current act goes through the save prompt, and on any answer but Cancel the
        /// chosen act is loaded as is or as a copy.
        /// </summary>
        private void OpenAct()
        {
            OpenDocument od = new OpenDocument();
            od.Owner = this;

            if (od.ShowDialog() == true)
            {
                if (ActAlreadyOpened(od.SelectedDocument.ID))
                {
                    return;
                }
                if (SaveAct(true) != MessageBoxResult.Cancel)
                {
                    if (od.IsCreateCopy)
                        CreateCopy(od.SelectedDocument.ID);
                    else
                        LoadAct(od.SelectedDocument.ID);
                    RefreshStateButtons();
                }
            }
        }

        /// <summary>
        /// Exports the current act to an xlsx file, but only while the act tab is selected. An act
        /// that is still new must be saved first; declining that prompt aborts the export.
        /// </summary>
        private void bExcelSave_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (fData == null)
                return;
            SaveFocusedElement();
            if (fData.IsNew)
            {
                if (MessageBox.Show(this, "Перед экспортом в Excel необходимо сначала сохранить документ. Сохранить документ?",
                    "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    SaveAct(false);
                }
                else return;
            }
            DevExpress.Xpf.Core.DXTabItem page = Tabs.SelectedItem as DevExpress.Xpf.Core.DXTabItem;
            if (page == null)
                return;
            PageInfo pi = page.Tag as PageInfo;
            if (pi == null)
                return;
            switch (pi.Type)
            {

                case PageInfo.PageType.ActMain:
                    ShowExcellImpDlg(fData);
                    break;
                default:
                    break;
            }
        }

        private void ShowExcellImpDlg(ActDoc ad)
        {

            Microsoft.Win32.SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Excel файлы (*.xlsx)|*.xlsx";
            sfd.DefaultExt = "xlsx";

            // The metric is reported only when ExcelExport returns true.
            if (sfd.ShowDialog(this) == true)
            {
                ExcelSaveCB esaveCB = new ExcelSaveCB(ad, sfd.FileName);

                if (esaveCB.ExcelExport(true))
                {
                    //metrics
                    CashBlockMetricsService.Action("export", "excel");
                }
            }

        }

        /// <summary>
        /// Prints the current act when the act tab is selected, after the same save-first rule as
        /// the Excel export. One print document from fData.Print is passed to the dialog.
        /// </summary>
        private void bPrint_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (fData == null)
                return;
            SaveFocusedElement();
            if (fData.IsNew)
            {
                if (MessageBox.Show(this, "Перед печатью необходимо сначала сохранить документ. Сохранить документ?",
                    "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    SaveAct(false);
                }
                else return;
            }
            DevExpress.Xpf.Core.DXTabItem page = Tabs.SelectedItem as DevExpress.Xpf.Core.DXTabItem;
            if (page == null)
                return;
            PageInfo pi = page.Tag as PageInfo;
            if (pi == null)
                return;
            switch (pi.Type)
            {

                case PageInfo.PageType.ActMain:
                    ShowPrintDlg(new RepoLibrary.PrintDocument[] { fData.Print() }, 3);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Opens the print dialog for the given documents, wired to the start and completion
        /// handlers, and unchecks some entries under the first tree node before showing it. A null
        /// array or a null first document returns without opening a dialog.
        /// </summary>
        private void ShowPrintDlg(RepoLibrary.PrintDocument[] documents, int count)
        {
            if (documents == null)
                return;
            if (documents.Length > 0 && documents[0] == null)
                return;
            RepoLibrary.fmPrintDialog printDlg = new RepoLibrary.fmPrintDialog();
            printDlg.OnPrintStart += new RepoLibrary.PrintStartEventHandler(printDlg_PrintStart);
            printDlg.OnPrintComplete += new EventHandler(printDlg_PrintCompleate);
            for (int i = 0; i < documents.Length; i++)
                printDlg.Documents.Add(documents[i]);

            RepoLibrary.PrintTreeViewItem t;
            t = printDlg.Tree.Items[0] as RepoLibrary.PrintTreeViewItem;
            if (t != null)
            {
                for (int i = 0; i < t.Items.Count; i++)
                {
                    RepoLibrary.PrintTreeViewItem tt;
                    tt = t.Items[i] as RepoLibrary.PrintTreeViewItem;
                    if (tt == null || tt.textBlock == null || tt.textBlock.Text == null)
                        continue;
                    // The "Счет фактура" test comes first because that text also contains "Счет".
                    // Entries with "Счет" but not "Счет фактура", and entries with "Приходно
                    // кассовый ордер", start unchecked.
                    if (tt.textBlock.Text.IndexOf("Счет фактура") == -1)
                    {
                        if (tt.textBlock.Text.IndexOf("Счет") != -1)
                        {
                            tt.IsChecked = false;
                        }
                        else if (tt.textBlock.Text.IndexOf("Приходно кассовый ордер") != -1)
                        {
                            tt.IsChecked = false;
                        }
                    }
                }
            }

            printDlg.ShowDialog();

        }
        /// <summary>
        /// Cancels printing when the petty cash receipt number is null or blank and an entry
        /// containing "Приходно кассовый ордер" is checked. It tells the user and brings the print
        /// dialog back to the front.
        /// </summary>
        private void printDlg_PrintStart(object sender, RepoLibrary.PrintStartEventArgs e)
        {
            if (fData.PettyCashReceipt == null || fData.PettyCashReceipt.Trim() == "")
            {
                if (sender is RepoLibrary.fmPrintDialog)
                {
                    RepoLibrary.fmPrintDialog printDlg = (RepoLibrary.fmPrintDialog)sender;
                    RepoLibrary.PrintTreeViewItem t;
                    t = printDlg.Tree.Items[0] as RepoLibrary.PrintTreeViewItem;
                    if (t != null)
                    {
                        for (int i = 0; i < t.Items.Count; i++)
                        {
                            RepoLibrary.PrintTreeViewItem tt;
                            tt = t.Items[i] as RepoLibrary.PrintTreeViewItem;
                            if (tt != null && tt.textBlock != null && tt.textBlock.Text != null)
                            {
                                if (tt.textBlock.Text.IndexOf("Приходно кассовый ордер") != -1 && tt.IsChecked)
                                {
                                    e.Cancel = true;
                                    MessageBox.Show(this, "Для печати приходно кассового ордера, необходимо ввести номер ПКО.", "Внмиание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                    printDlg.Activate();
                                    return;
                                }
                            }
                        }
                    }

                }
            }
        }
        /// <summary>
        /// After printing, reports one metric for each checked entry whose text GetPrintMetricKind
        /// recognises. Then, if a checked entry contains "Счет фактура" or "Акт выполненных работ",
        /// it sets IsReport and saves the act.
        /// </summary>
        void printDlg_PrintCompleate(object sender, EventArgs e)
        {
            if (sender is RepoLibrary.fmPrintDialog)
            {
                RepoLibrary.fmPrintDialog printDlg = (RepoLibrary.fmPrintDialog)sender;
                RepoLibrary.PrintTreeViewItem t;
                t = printDlg.Tree.Items[0] as RepoLibrary.PrintTreeViewItem;
                if (t != null)
                {
                    //metrics
                    foreach (var ttItem in t.Items.OfType<RepoLibrary.PrintTreeViewItem>())
                    {
                        var metricKind = ttItem.IsChecked && ttItem.textBlock != null
                            ? GetPrintMetricKind(ttItem.textBlock.Text)
                            : null;
                        if (metricKind != null)
                        {
                            CashBlockMetricsService.Action("print", metricKind);
                        }
                    }
                    for (int i = 0; i < t.Items.Count; i++)
                    {
                        RepoLibrary.PrintTreeViewItem tt;
                        tt = t.Items[i] as RepoLibrary.PrintTreeViewItem;
                        if (tt == null || tt.textBlock == null || tt.textBlock.Text == null)
                            continue;
                        // Returning right after the save means the act is saved once, even when
                        // both matching entries are checked.
                        if (tt.textBlock.Text.IndexOf("Счет фактура") != -1 && tt.IsChecked)
                        {
                            fData.IsReport = true;
                            fData.Save();
                            return;
                        }
                        if (tt.textBlock.Text.IndexOf("Акт выполненных работ") != -1 && tt.IsChecked)
                        {
                            fData.IsReport = true;
                            fData.Save();
                            return;
                        }
                    }

                }

            }
        }

        /// <summary>
        /// Maps a print entry's text to a metric name by substring search and returns null for null
        /// or unrecognised text. Order matters: text with "Счет фактура" also contains "Счет", so
        /// it must be tested before the bill case. For example, "Счет фактура" gives invoice, while
        /// "Счет на оплату" gives bill.
        /// </summary>
        private static string GetPrintMetricKind(string text)
        {
            if (text == null)
            {
                return null;
            }

            if (text.IndexOf("Счет фактура") != -1)
            {
                return "invoice";
            }

            if (text.IndexOf("Акт выполненных работ") != -1)
            {
                return "act";
            }

            if (text.IndexOf("Приходно кассовый ордер") != -1)
            {
                return "pko";
            }

            if (text.IndexOf("Счет") != -1)
            {
                return "bill";
            }

            return null;
        }

        private void bSettings_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            Broker.fmProperties prop = new Broker.fmProperties();
            prop.ShowDialog();
        }

        /// <summary>
        /// After confirmation, stops auto-save, releases the lock, deletes the act from storage and
        /// returns to the start page with a cleared filter.
        /// </summary>
        private void bDeleteDocument_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (fData == null) return;

            MessageBoxResult res = MessageBox.Show("Удалить документ?", "Внимание!",
                            MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (res == MessageBoxResult.OK)
            {
                fActAutoSave.Stop();
                DocLocker.Close(fData.ID, DocumentType.Act);
                ActDoc.DeleteAct(fData.ID);
                Tabs.Items.Clear();
                fData = null;
                RefreshStateButtons();
                OpenStartPage(false);
            }

        }


        private void bPriceList_ItemClick(object sender, ItemClickEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(51).Exec(null, null);
        }

        /// <summary>
        /// Fills the status bar text block with the user information string once it loads.
        /// </summary>
        private void tSqlInfo_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as TextBlock).Text = AppData.UserInfoForStatusbar;
        }

        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Whether ribbon key tips are shown follows the interface settings.
            ribbonControl1.AllowKeyTips = AppData.Properties.InterfaceProperty.SHOWALTTIP;
        }

        /// <summary>
        /// Exports the act from its XMLProperties. The stored fragment is wrapped in a Root element
        /// so it parses as one XML document, converted by LoadAct and written by WriteXML. Any
        /// exception is shown in a message box instead of leaving the click handler, and the metric
        /// is sent only when writing returns true.
        /// </summary>
        private void bESFLoad_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (fData == null) return;

                ImportSFtoXML req = new ImportSFtoXML();

                string xmlProperties = $"<Root>{fData.XMLProperties}</Root>";


                ActLoad actLoad = req.LoadAct(xmlProperties);
                

                if (req.WriteXML(actLoad))
                {
                    CashBlockMetricsService.Action("export", "esf");
                }

            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same export path as bESFLoad_ItemClick, but written by WriteXML_V2 and reported under
        /// its own metric name.
        /// </summary>
        private void bESFLoad2_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (fData == null) return;

                ImportSFtoXML req = new ImportSFtoXML();

                string xmlProperties = $"<Root>{fData.XMLProperties}</Root>";


                ActLoad actLoad = req.LoadAct(xmlProperties);
                if (req.WriteXML_V2(actLoad))
                {
                    CashBlockMetricsService.Action("export", "esf_v2");
                }
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Opens the send window for the current act with the given send type. Saving a file from
        /// XMLProperties under a random file name is started as a task. The task itself, not its
        /// result, is passed to the window along with the fData.Print method.
        /// </summary>
        private void OpenSendDT_win(SendDT_toServer_win.SendTypeEnum type)
        {
            if (fData != null)
            {
                Task<String> name = fData.SaveToFileFromXmlProperties(Path.GetRandomFileName(), true);

                DevExpress.Xpf.Core.DXTabItem page = Tabs.SelectedItem as DevExpress.Xpf.Core.DXTabItem;

                if (page == null)
                {
                    return;
                }
                PageInfo pi = page.Tag as PageInfo;
                if (pi == null)
                {
                    return;
                }

                SendDT_toServer_win win = new SendDT_toServer_win(
                    fData,
                    SendDT_toServer_win.DocTypeEnum.CashBlock, type, name, fData.Print);

                win.Owner = this;
                win.ShowDialog();
            }
        }

        private void BSEND_DT_OnItemClick_OnItemClick(object sender, ItemClickEventArgs e)
        {
            OpenSendDT_win(SendDT_toServer_win.SendTypeEnum.Email);
        }

        private void bSEND_DT_Support_OnItemClick_OnItemClick(object sender, ItemClickEventArgs e)
        {
            OpenSendDT_win(SendDT_toServer_win.SendTypeEnum.Sector);
        }



        /// <summary>
        /// Same export path as the other XML exports, but written by WriteXML_AWP.
        /// </summary>
        private void bAWPLoad_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (fData == null) return;

                ImportSFtoXML req = new ImportSFtoXML();
                string xmlProperties = $"<Root>{fData.XMLProperties}</Root>";

                ActLoad actLoad = req.LoadAct(xmlProperties);
                if (req.WriteXML_AWP(actLoad))
                {
                    CashBlockMetricsService.Action("export", "avr");
                }
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Saves the act to a cb3 file; the suggested file name is the act number followed by the
        /// short program version.
        /// </summary>
        private void bSaveToFile_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (fData == null) return;

            SaveFocusedElement();
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Filter = "*.cb3|*.cb3";
            saveDialog.FileName = fData.GetNumID() + "_" + BrokerDataClasses.AppData.ShortVERSION();
            if (saveDialog.ShowDialog() == true)
            {
                fData.SaveToFile(saveDialog.FileName);

                //metrics
                CashBlockMetricsService.Action("save", "cb3");

                RefreshStateButtons();
            }
        }

        /// <summary>
        /// The file is chosen before the save prompt for the current act; Cancel at that prompt
        /// keeps the current act and skips loading.
        /// </summary>
        private void bOpenFromFile_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.Filter = "*.cb3|*.cb3";
            if (openDialog.ShowDialog() == true)
            {
                if (SaveAct(true) != MessageBoxResult.Cancel)
                {
                    LoadActFromFile(openDialog.FileName);
                    RefreshStateButtons();
                }
            }
        }
        /// <summary>
        /// Loads an act from a file into a new fData after releasing the previous one. A normal
        /// load treats it as a new act owned by the current user with an empty ID. A recovery load
        /// keeps the stored ID and owner, so the act is read-only when its owner is another user.
        /// </summary>
        public void LoadActFromFile(string fileName, bool isRecovery = false)
        {
            if (fData != null)
            {
                fActAutoSave.Stop();
                DocLocker.Close(fData.ID, DocumentType.Act);
                UnlinkSavingHandlers(fData);
            }
            fData = new ActDoc();

            // IsLoaded is false for the duration of LoadFromFile and becomes true once the file
            // has been read.
            fData.IsLoaded = false;
            fData.LoadFromFile(fileName);
            fData.IsLoaded = true;
            if (!isRecovery)
            {
                fData.ID = Guid.Empty;
                fData.IsReadOnly = false;
                fData.UserID = AppData.UserID;
            }
            else
            {
                fData.IsReadOnly = !fData.UserID.Equals(AppData.UserID);
            }
            fActAutoSave.Start(fData);

            // isLock is held during Clear, so page_IsVisibleChanged removes tabs that turn hidden
            // instead of restoring them.
            isLock = true;
            Tabs.Items.Clear();
            isLock = false;

            OpenActMain();

            // Selects the ActMain tab that OpenActMain built or found.
            foreach (DevExpress.Xpf.Core.DXTabItem tab in this.Tabs.Items.Cast<DevExpress.Xpf.Core.DXTabItem>().
                Where(p => (p.Tag as PageInfo).Type == PageInfo.PageType.ActMain))
            {
                Tabs.SelectedItem = tab;
            }

            RefreshStateButtons();
            LinkSavingHandlers(fData);
        }

        private void DXRibbonWindow_Activated(object sender, EventArgs e)
        {
            AppData.SetDictionariesOwner(this); // Обновление владельца окна выбора из справочника
        }

        /// <summary>
        /// Checks the act before sharing and lets the user stop or continue. The supplier's bank
        /// account must be 20 characters long with no characters flagged by Rus_Char_Found, and
        /// every service needs both a code and a name. With no warnings, the share window opens
        /// directly.
        /// </summary>
        private void bShare_ItemClick(object sender, ItemClickEventArgs e)
        {
            StringBuilder warnings = new StringBuilder();
            // A missing supplier, account or number becomes an empty string, which then fails the
            // length check.
            var iik = fData.Supplier?.TengeAccount?.Account ?? "";
            if (iik.Length != 20 || ImportSFtoXML.Rus_Char_Found(iik))
            {
                warnings.AppendLine("Неверный формат ИИК банка поставщика.");
            }

            if (fData.Services.Any(x => string.IsNullOrEmpty(x.CodeGsvs) || string.IsNullOrEmpty(x.NameGsvs)))
            {
                warnings.AppendLine("На некоторых услугах не заполнен код или наименование ГСВС.");
            }

            // The closing question is added only when there is at least one warning, so the prompt
            // appears only in that case.
            if (warnings.Length > 0)
            {
                warnings.AppendLine();
                warnings.AppendLine("Продолжить?");
            }

            if (warnings.Length > 0 && MessageBox.Show(this, warnings.ToString(), "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return;
            }

            var share = new Broker.ShareWindow();
            share.Owner = this;
            share.ShareAct(fData);
            share.ShowDialog();
        }
    }



}
