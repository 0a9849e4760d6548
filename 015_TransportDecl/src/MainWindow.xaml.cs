/*
 * Runs the main window of a transport declaration editor, whose tab control `Tabs` holds either a
 * start page listing documents or a single page for the declaration loaded into fData. Creating,
 * loading from the database and loading from a file all follow the same order: release the lock on
 * the previous document through DocLocker.Close, build a new TDTransportMain, save the start page
 * grid layout, clear the tabs, build the declaration page, then refresh the ribbon buttons. The
 * page builder and the scale properties share fScaleFactor, and SetPageScale resizes the sheet
 * canvas from it. Closing the window while a document is loaded cancels the close and returns to
 * the start page instead. The export and FLK paths both build an electronic copy with ElDocSave,
 * pass it to AppData.ELFLK.Exec, and show the checker's results together with the generator's
 * errors in one ELFLKWindow.
 */
using BrokerDataClasses;
using BrokerDataClasses.ElDoc;
using BrokerDataClasses.TDTransport;
using CommonLib;
using CommonLib.Notifications;
using Core;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Ribbon;
using Microsoft.Win32;
using Broker;
using Broker.TransportDecl;
using RepoLibrary;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CommonLib.Services;
using Sector.Core;

namespace TransportDecl
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : NotifiableRibbonWindow, System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Stored in every tab's Tag. The lookups in OpenStartPage, OpenTransportMain, UpdateHeader
        /// and Data_PropertyChanged read `(page.Tag as PageInfo).Type` without a null check, so
        /// every tab added to Tabs must carry one.
        /// </summary>
        class PageInfo
        {
            public enum PageType
            {
                TransportMain = 1,//Транспортная декларация
                StartPage = 2  //Стартовая страница
            };
            public PageType Type;
            public int Index;
            /// <summary>
            /// Set only for declaration pages; the start page leaves it null.
            /// </summary>
            public LayerManager LayerManager;
            /// <summary>
            /// Unscaled sheet size in pixels. SetPageScale multiplies it by the scale factor, so a
            /// width of 953 at factor 1.5 gives a canvas width of 1429.5.
            /// </summary>
            public double Width;
            public double Height;
        }

        /// <summary>
        /// The loaded declaration, or null when only the start page is shown. RefreshStateButtons
        /// enables the document buttons only while it is non-null.
        /// </summary>
        public TDTransportMain fData = null;
        /// <summary>
        /// The same filter instance is passed to every start page control this window creates, so
        /// the filter carries over when the start page is rebuilt.
        /// </summary>
        public GridFilterStore filter = new GridFilterStore();

        public MainWindow()
        {
            InitializeComponent();


            // Dev builds also show the storage backend chosen by IsCatSyncEnabled; all other
            // builds show only the version.
            if (AppData.BuildType == BuildType.Dev)
                Title = string.Format("{0} ({1}, версия: {2})", Title, AppData.IsCatSyncEnabled() ? "Sqlite" : "Sql Server", AppData.ShortVERSION());
            else
                Title = string.Format("{0} (версия: {1})", Title, AppData.ShortVERSION());

            ribbonControl1.IsMinimized = true;
            var d = AppData.Dictionarys; //Довжны предварительно инициализироваться для правильной работы приложения
            // The constructor ends by showing the start page, so the window never opens with empty
            // tabs.
            OpenStartPage();

        }

        /// <summary>
        /// Raises LostFocus on the focused element so that anything committing its value on lost
        /// focus writes it before the data is saved, printed or checked. It does nothing when no
        /// element has focus.
        /// </summary>
        public void SaveFocusedElement()
        {
            var focused = FocusManager.GetFocusedElement(this);
            focused?.RaiseEvent(new RoutedEventArgs(LostFocusEvent));
        }

        private void OpenStartPage()
        {
            // If a start page tab already exists, it is selected and no second one is built.
            foreach (DXTabItem page in Tabs.Items)
            {
                if ((page.Tag as PageInfo).Type == PageInfo.PageType.StartPage)
                {
                    Tabs.SelectedItem = page;
                    return;
                }
            }

            DXTabItem nPage = new DXTabItem();
            // AllowHide lets the user close this tab. When the tab becomes hidden,
            // page_IsVisibleChanged saves its grid layout and removes it from Tabs.
            nPage.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            nPage.AllowHide = DevExpress.Utils.DefaultBoolean.True;
            nPage.Header = "Стартовая страница";
            Tabs.Items.Add(nPage);

            // Remote users get the personalised data source and grid. The cast is needed because
            // the two branches of the conditional have different types.
            TransDataShow data = (TransDataShow)(AppData.RemoteUser != null ? new TransDataShowPersonalize(this) : new TransDataShow(this));
            IDocStart control = AppData.RemoteUser == null ? new ucStart(filter) : (IDocStart)new ucStartPersonalize(filter);
            control.DataSource = data;
            control.ResetGridState();
            control.SetHeader("Дата заполнения", 119);
            control.HideColums(1);

            PageInfo info = new PageInfo();
            info.Type = PageInfo.PageType.StartPage;
            info.Index = 0;
            nPage.Content = control;
            nPage.Tag = info;
        }

        /// <summary>
        /// Before a hidden tab is removed, the grid layout of the currently selected tab is saved
        /// if that tab is the start page. The Tabs.IsVisible check keeps tabs that only look hidden
        /// because the whole tab control is not visible from being dropped.
        /// </summary>
        void page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DXTabItem selectedPage = Tabs.SelectedItem as DXTabItem;
            PageInfo inf = null;
            if (selectedPage != null) inf = (Tabs.SelectedItem as DXTabItem).Tag as PageInfo;
            if (inf != null && inf.Type == PageInfo.PageType.StartPage)
            {
                SaveStartPageState(selectedPage); //Если удаляется страница перед этим сработает SelectedItem
            }
            if (Tabs.IsVisible && !((bool)e.NewValue)) Tabs.Items.Remove(sender);
        }

        /// <summary>
        /// Only content that implements IDocStart has a grid layout to save; any other content is
        /// ignored.
        /// </summary>
        private void SaveStartPageState(DXTabItem page)
        {
            if (page.Content is IDocStart control)
            {
                control.SaveGridState();
            }
        }

        /// <summary>
        /// Saves the layout of the first start page tab found and stops there. It does nothing if
        /// no start page exists. Callers run it before each Tabs.Items.Clear so the grid layout is
        /// not lost with the tab.
        /// </summary>
        private void SaveStartPageState()
        {
            for (int i = 0; i < Tabs.Items.Count; i++)
            {
                DXTabItem page = Tabs.Items[i] as DXTabItem;
                PageInfo inf = null;
                if (page != null) inf = page.Tag as PageInfo;
                if (inf != null && inf.Type == PageInfo.PageType.StartPage)
                {
                    SaveStartPageState(page);
                    return;
                }
            }
        }

        /// <summary>
        /// Needs fData to be set, because the new tab's header comes from fData.HeaderName. An
        /// existing declaration tab is only reselected and rescaled; otherwise all tabs are
        /// cleared, so the window holds just this page.
        /// </summary>
        void OpenTransportMain()
        {
            foreach (DXTabItem page in Tabs.Items)
            {
                if ((page.Tag as PageInfo).Type == PageInfo.PageType.TransportMain)
                {
                    Tabs.SelectedItem = page;
                    SetPageScale(page);
                    return;
                }
            }

            SaveStartPageState();
            Tabs.Items.Clear();

            DXTabItem nPage = new DXTabItem();
            nPage.Header = fData.HeaderName;
            Tabs.Items.Add(nPage);

            ScrollViewer scroll = new ScrollViewer();
            // The scroll viewer's Tag mirrors the current scale factor, and SetPageScale keeps it
            // updated.
            scroll.Tag = fScaleFactor;
            scroll.HorizontalAlignment = HorizontalAlignment.Stretch;
            scroll.VerticalAlignment = VerticalAlignment.Stretch;
            scroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            Canvas canvas = new Canvas();
            // Placeholder height; SetPageScale replaces it with the scaled sheet height.
            canvas.Height = 10;
            scroll.Content = canvas;

            PageInfo info = new PageInfo();
            info.Type = PageInfo.PageType.TransportMain;
            info.Index = 0;

            info.LayerManager = new LayerManager(canvas);
            info.LayerManager.Owner = this;

            var transport_main = new TransportMain();
            // The form is the only layer, placed at the canvas origin. It gets a reference back to
            // the manager that owns it.
            info.LayerManager.AddLayer(0, 0, transport_main);
            transport_main.LayerManager = info.LayerManager;

            transport_main.DataSource = fData;
            transport_main.Tag = fData;

            nPage.Tag = info;
            // Unscaled sheet of 953 by 1550. At 75% SetPageScale sizes the canvas to 714.75 by
            // 1162.5.
            info.Width = 953;
            info.Height = 1550;

            nPage.Content = scroll;
            // Runs last, because SetPageScale reads the PageInfo from the tab's Tag and needs the
            // form already on the canvas.
            SetPageScale(nPage);
        }

        /// <summary>
        /// Copies the declaration's header name onto the first declaration tab. The save and export
        /// paths call it after saving so the tab title follows the document.
        /// </summary>
        public void UpdateHeader()
        {
            foreach (DXTabItem page in Tabs.Items)
            {
                if ((page.Tag as PageInfo).Type == PageInfo.PageType.TransportMain)
                {
                    page.Header = fData.HeaderName;
                    break;
                }
            }
        }

        //Открывает страницу с декларацией
        public void LoadTransportDecl(Guid id)
        {
            // The lock on the previously loaded document is released before fData is replaced,
            // since nothing else refers to that document afterwards.
            if (fData != null) DocLocker.Close(fData.ID, DocumentType.TransportDecl);
            fData = new TDTransportMain();
            fData.ID = id;
            fData.Load();
            SaveStartPageState();
            Tabs.Items.Clear();
            OpenTransportMain();
            RefreshStateButtons();
            AppData.LastDocumentsList.Record(fData);
            // Runs after the page is shown, so the format warning appears over the loaded
            // declaration.
            CheckVersion(fData);
        }

        private void CheckVersion(TDTransportMain data)
        {
            // This only warns the user about documents saved in the old format; no conversion
            // happens in this method.
            if (data.loadedVersion < 2)
            {
                MessageBox.Show(this, "Декларация на транспортные средства была сохранена в старом формате. "
                    + "Будет произведено автоматическое преобразование. Возможно часть данных будет утеряна.",
                    "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Returns whether the caller may continue; it returns false only when the user picks
        /// Cancel. With showdialog false the document is saved with no check of isNeedSave. With
        /// the dialog, the user is asked only when isNeedSave is true, and otherwise it returns
        /// true without saving. A null fData also returns true.
        /// </summary>
        public bool SaveTransportDecl(bool showdialog = true)
        {
            if (fData != null)
            {
                bool f = fData.isNeedSave();

                if (!showdialog)
                {
                    //При автосохранении диалог "Сохранить изменения в документе?" не показывается
                    fData.Save();
                    return true;
                }

                string msg = "Сохранить документ?";

                if (f)
                    switch (MessageBox.Show(msg, "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
                    {
                        case MessageBoxResult.Yes:
                            fData.Save();
                            return true;
                        case MessageBoxResult.No: return true;
                        case MessageBoxResult.Cancel: return false;
                    }
            }
            return true;
        }

        //Создает новую страницу с декларацией
        public void NewTransportDecl()
        {
            Metrics.Inc("Transport_new");
            // The user is asked even when nothing has changed. Cancel leaves the current document
            // open, Yes saves it, and No discards the changes before a blank declaration replaces
            // it.
            if (fData != null)
            {
                MessageBoxResult res = MessageBox.Show("Сохранить документ?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (res != MessageBoxResult.Cancel)
                {
                    if (res == MessageBoxResult.Yes) fData.Save();
                }
                else return;
            }
            if (fData != null) DocLocker.Close(fData.ID, DocumentType.TransportDecl); //Освобождаем документ
            fData = new TDTransportMain();
            SaveStartPageState();
            Tabs.Items.Clear();
            OpenTransportMain();
            RefreshStateButtons();
        }

        //Установка состояния кнопок
        private void RefreshStateButtons()
        {
            // Every document-related button follows one rule: enabled only while a declaration is
            // loaded.
            bSave.IsEnabled = fData != null;
            bSaveAs.IsEnabled = fData != null;
            bSaveToFile.IsEnabled = fData != null;
            bPrint.IsEnabled = fData != null;
            bElCopy.IsEnabled = fData != null;
            bDelete.IsEnabled = fData != null;
            bDocOptions.IsEnabled = fData != null;
            bFLK.IsEnabled = fData != null;
        }

        /// <summary>
        /// Saves silently, with no prompt, only when the selected tab is a declaration page. A
        /// selected start page does nothing, and a tab without PageInfo throws.
        /// </summary>
        private void bSave_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dtts_tools_save");
            SaveFocusedElement();
            DXTabItem page = Tabs.SelectedItem as DXTabItem;
            if (page != null)
            {
                PageInfo inf = page.Tag as PageInfo;
                if (inf == null) throw new Exception("Не задан PageInfo для страницы");
                switch (inf.Type)
                {
                    case PageInfo.PageType.TransportMain:
                        SaveTransportDecl(false);
                        RefreshStateButtons();
                        UpdateHeader();
                        return;
                }
            }
            else
            {
                MessageBox.Show("Нет документа для сохранения!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void bPrint_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            SaveFocusedElement();
            // The print document is built from the loaded declaration; bPrint is enabled only
            // while fData is set.
            var pd = new PrintTDTS(AppData.Report, fData);
            ShowPrintDlg(new[] { pd.Print() });
        }

        /// <summary>
        /// Adds the given documents and one pre-checked copy entry to the dialog. The print metric
        /// is counted only when the dialog reports that printing finished.
        /// </summary>
        private void ShowPrintDlg(PrintDocument[] documents)
        {
            var dlg = new fmPrintDialog();
            foreach (var doc in documents)
            {
                dlg.Documents.Add(doc);
            }
            var ex = new ExampleInfo
            {
                Name = "Экземпляр №1",
                Title = "1",
                IsChecked = true
            };
            dlg.Examples.Add(ex);
            dlg.Owner = this;
            dlg.ShowDialog();

            if (dlg.IsPrintComplete)
                Metrics.Inc("dtts_tools_print");
        }

        /// <summary>
        /// After the modal trash window closes, the first start page tab reloads its document list.
        /// The await is wrapped in try/catch because an exception in an async void handler would
        /// otherwise go to the dispatcher; here it becomes a warning box instead.
        /// </summary>
        private async void bTrash_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dtts_tools_trash");
            SaveFocusedElement();
            Window docWin = new TrashWindow();
            docWin.Owner = this;
            docWin.ShowDialog();

            for (int i = 0; i < Tabs.Items.Count; i++)
            {
                DXTabItem page = Tabs.Items[i] as DXTabItem;
                PageInfo inf = null;
                if (page != null) inf = page.Tag as PageInfo;
                if (inf != null && inf.Type == PageInfo.PageType.StartPage)
                {
                    IDocStart startPage = page.Content as IDocStart;
                    // If the start page content is not an IDocStart, the loop ends without
                    // reloading.
                    if (startPage == null) break;
                    try
                    {
                        await startPage.ReloadDocuments();
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(this, "Произошла ошибка при обновлении списка документов", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    break;
                }
            }
        }

        private void bElCopy_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // Only increments the metric counter; this handler produces no copy.
            Metrics.Inc("dtts_tools_el_copy");
        }

        //Экспорт ЭК
        private void bExportEL_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            var s = new SaveFileDialog();
            // The default name is "TDTS_" plus a 17-digit timestamp down to milliseconds. The
            // metric is counted only if the user confirms the dialog.
            s.FileName = string.Format("TDTS_{0}", DateTime.Now.ToString("yyyyMMddHHmmssfff"));
            s.Filter = "Файл электронной копии|*.xml";
            if (s.ShowDialog() == true)
            {
                Metrics.Inc("dtts_tools_export_el");
                var fileName = s.FileName;
                CreateElCopy(fileName);
            }
        }

        /// <summary>
        /// First saves the document silently so that the electronic copy reflects the stored state.
        /// It then writes the copy to `saveto` from the current template, runs the FLK check on the
        /// file it has just written, and shows the results.
        /// </summary>
        private void CreateElCopy(string saveto)
        {
            #region Сохранение
            SaveFocusedElement();
            SaveTransportDecl(false);
            RefreshStateButtons();
            UpdateHeader();
            #endregion

            #region Подготовка Файлов
            string dir = Path.GetDirectoryName(saveto);
            string file = Path.GetFileNameWithoutExtension(saveto);
            // The error log sits beside the copy with the same name and a .txt extension, for
            // example C:\out\TDTS_1.xml gives C:\out\TDTS_1.txt. It is written only when the
            // generator reports errors.
            string errosfilename = dir + @"\" + file + ".txt";
            string xmlstr = FileUtils.GetPath();
            //Временно выбираем последний рабочий шаблон
            string pathT = AppData.Properties.TransitionPeriodProperty.GetPathTDTS();
            List<SaveObject> objs = new List<SaveObject>();
            objs.Add(fData);
            ElDocSave ed = new ElDocSave();
            ed.XMLTemplate = pathT;
            ed.CreateDocument(objs, saveto, false);

            if (ed.ErrorCount > 0)
            {
                string erosmsg = ed.GetErorrList();
                File.WriteAllText(errosfilename, erosmsg, System.Text.Encoding.UTF8);
            }
            #endregion

            // The check reads back the file on disk, so it validates exactly what was exported.
            string str = File.ReadAllText(saveto);
            var res = AppData.ELFLK.Exec(8, str);

            //Вывод сообщений
            foreach (var item in ed.ErrorList)
            {
                // Each generator error becomes an Error-level result and is appended to the
                // checker's list, so one window shows both sources.
                ELFunctionResult er = new ELFunctionResult();
                er.CriticalLevel = ELCriticalLevel.Error;
                er.Message = item.Message;
                er.GoodyNum = item.GoodNum;
                er.Component = item.Component;
                res.Add(er);
            }

            // An empty combined list means neither the generator nor the checker found a problem.
            if (res != null && res.Count > 0)
            {
                ELFLKWindow win = new ELFLKWindow();
                win.Owner = this;
                win.DataSource = res;
                win.ShowDialog();
            }
            else
            {
                MessageBox.Show(this, "В процессе проверки ФЛК\nошибки  не обнаружены.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void bNew_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dtts_tools_new");
            SaveFocusedElement();
            NewTransportDecl();
        }

        private void bSaveAs_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // Only Yes triggers SaveAs; No and Cancel both leave the document as it is.
            Metrics.Inc("dtts_tools_save_as");
            SaveFocusedElement();
            if (fData != null)
            {
                if (MessageBox.Show(this, "Сохранить декларацию как?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    fData.SaveAs();
                }
            }
        }

        private void bSaveToFile_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            SaveFocusedElement();
            var dlg = new SaveFileDialog();
            dlg.Filter = "*.xd3|*.xd3";
            // The default name combines a millisecond timestamp with the short application
            // version. Saving to a file does not change fData's ID.
            dlg.FileName = string.Format("TDTS_{0}_{1}", DateTime.Now.ToString("yyyyMMddHHmmssfff"), AppData.ShortVERSION());
            if (dlg.ShowDialog() == true)
            {
                Metrics.Inc("dtts_tools_save_to_file");
                fData.SaveToFile(dlg.FileName, FileType.TTD);
                RefreshStateButtons();
            }
        }

        //Открыть декларацию
        private void bOpen_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dtts_tools_open");
            SaveFocusedElement();
            OpenTransportDecl();
        }

        //Открыть декларацию
        public void OpenTransportDecl()
        {
            // Choosing the document that is already loaded returns with no action. Otherwise the
            // current document goes through the save prompt, and Cancel keeps it open.
            OpenTDDocWindow prod = new OpenTDDocWindow();
            prod.Owner = this;
            if (prod.ShowDialog() == true)
            {
                if (TDAlreadyOpened(prod.SelectedDocument.ID)) return;
                if (SaveTransportDecl(true))
                {
                    LoadTransportDecl(prod.SelectedDocument.ID);
                    RefreshStateButtons();
                }
            }
        }

        //Проверяет, открыт ли сейчас в программе документ с таким Id
        public bool TDAlreadyOpened(Guid id)
        {
            // Compares only against the single loaded declaration; with none loaded it returns
            // false.
            if (fData != null)
            {
                if (fData.ID.Equals(id))
                {
                    return true;
                }
            }
            return false;
        }

        private void bTD_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // Same flow as bOpen, counted under its own metric name.
            Metrics.Inc("dtts_tools_td");
            SaveFocusedElement();
            OpenTransportDecl();
        }

        private void bOpenFromFile_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            SaveFocusedElement();
            var dlg = new OpenFileDialog();
            // Accepts both .xd3 files and .xml files.
            dlg.Filter = "*.xd3|*.xd3|*.xml|*.xml";
            if (dlg.ShowDialog() == true)
            {
                Metrics.Inc("dtts_tools_open_from_file");
                if (SaveTransportDecl(true))
                {
                    LoadTDFromFile(dlg.FileName);
                    RefreshStateButtons();
                }
            }
        }

        //Открывает страницу с декларацией из файла
        public void LoadTDFromFile(string fileName)
        {
            if (fData != null) DocLocker.Close(fData.ID, DocumentType.TransportDecl);
            fData = new TDTransportMain();
            // The handler keeps the tab header in line with the document's HeaderName while the
            // document stays loaded.
            fData.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Data_PropertyChanged);
            fData.LoadFromFile(fileName);
            // After loading, the ID is reset to Guid.Empty, the owner becomes the current user and
            // editing is allowed, so any ID stored in the file is discarded.
            fData.ID = Guid.Empty;
            fData.UserID = AppData.UserID;
            fData.IsReadOnly = false;
            SaveStartPageState();
            Tabs.Items.Clear();
            OpenTransportMain();
            RefreshStateButtons();
            CheckVersion(fData);
        }

        private void Data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only HeaderName changes matter; every declaration tab gets the new header.
            if (e.PropertyName == "HeaderName")
            {
                for (int i = 0; i < Tabs.Items.Count; i++)
                {
                    foreach (DXTabItem page in Tabs.Items)
                    {
                        if ((page.Tag as PageInfo).Type == PageInfo.PageType.TransportMain)
                        {
                            page.Header = fData.HeaderName;
                        }
                    }
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void DoPropertyChanged(string field)
        {
            // Raised for the window's own scale properties through DoPropertyChanged.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(field));
        }

        /// <summary>
        /// Scale multiplier where 1 means 100%; it is shared by new pages and SetPageScale.
        /// </summary>
        private double fScaleFactor = 1;

        /// <summary>
        /// Tabs whose content is not a ScrollViewer holding a Canvas, such as the start page, are
        /// skipped. Width and Height are set explicitly because RenderTransform does not affect
        /// layout, and without them the scroll area would not grow with the scaled sheet.
        /// </summary>
        public void SetPageScale(DXTabItem page)
        {
            ScrollViewer scroll = page.Content as ScrollViewer;
            if (scroll == null) return;

            Canvas canvas = scroll.Content as Canvas;
            if (canvas == null) return;

            if (canvas.Children[0] == null) return;

            scroll.Tag = fScaleFactor;

            canvas.Width = (page.Tag as PageInfo).Width * fScaleFactor;
            canvas.Height = (page.Tag as PageInfo).Height * fScaleFactor;
            canvas.RenderTransform = new ScaleTransform(fScaleFactor, fScaleFactor);
        }

        public double ScaleFactor
        {
            get { return fScaleFactor; }
            set
            {
                // Assigning the same value does nothing. A new value notifies all three scale
                // properties and rescales every tab.
                if (fScaleFactor != value)
                {
                    fScaleFactor = value;

                    DoPropertyChanged("ScaleFactor");
                    DoPropertyChanged("ScalePersent");
                    DoPropertyChanged("ScaleText");

                    //Это устанавливает размер листа, т.е. не влияет на автомасштабирование
                    foreach (DXTabItem page in Tabs.Items)
                    {
                        SetPageScale(page);
                    }
                }
            }
        }

        public string ScaleText
        {
            // The cast truncates toward zero, so a factor of 0.755 is shown as "75%".
            get { return ((int)ScalePersent).ToString() + "%"; }
        }

        public double ScalePersent
        {
            get { return fScaleFactor * 100; }
            // Converts percent to a factor through ScaleFactor, so 150 becomes 1.5 and every page
            // is rescaled.
            set
            {
                if (fScaleFactor != value)
                {
                    ScaleFactor = value / 100;
                    DoPropertyChanged("ScalePersent");
                }
            }
        }

        private void bScaleMinus_Click(object sender, RoutedEventArgs e)
        {
            // Steps down by 0.1 while the scale is above 75%. From 100% the steps go 90, 80, 70,
            // then stop because 70 is not above 75.
            if (ScalePersent > 75) ScaleFactor -= 0.1;
        }

        private void bScaleAdd_Click(object sender, RoutedEventArgs e)
        {
            // Steps up by 0.1 while the scale is below 200%.
            if (ScalePersent < 200) ScaleFactor += 0.1;
        }

        private void menuItemScale75_Click(object sender, RoutedEventArgs e)
        {
            // The menu presets set an exact percentage rather than stepping.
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
        /// Opens the button's context menu in code, using the window as its placement target.
        /// </summary>
        private void bScale_Click(object sender, RoutedEventArgs e)
        {
            ((Button)sender).ContextMenu.PlacementTarget = this;
            ((Button)sender).ContextMenu.IsOpen = true;
        }

        private void DXRibbonWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs first so the start page layout is kept in both outcomes.
            SaveStartPageState();

            if (fData == null)
                return; //Сразу закрывает окно

            //Закрываем окно через диалог с сохранением
            e.Cancel = true;
            // With a document loaded, the close is always cancelled. After the save prompt, Cancel
            // keeps the document; any other answer releases its lock and returns to the start
            // page. Only a later close with no document shuts the window.
            if (!SaveTransportDecl(true)) return; //обработка диалога сохранения

            //Закрываем документ
            DocLocker.Close(fData.ID, DocumentType.TransportDecl);
            this.fData = null;
            Tabs.Items.Clear();
            OpenStartPage();
            RefreshStateButtons();
        }

        private void bDelete_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // After confirmation, the record is deleted by ID, fData is cleared, and the window
            // goes back to the start page.
            if (fData != null)
                if (MessageBox.Show(this, "Вы действительно хотите удалить документ?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Metrics.Inc("dtts_tools_delete");
                    TDTransportMain.DeleteTDTransprot(fData.ID);
                    fData = null;
                    this.Tabs.Items.Clear();
                    OpenStartPage();
                    RefreshStateButtons();
                }
        }

        /// <summary>
        /// Fills the status bar text once, when the text block loads.
        /// </summary>
        private void tSqlInfo_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as TextBlock).Text = AppData.UserInfoForStatusbar;
        }

        private void bCalc_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dtts_tools_calc");
            Process ps = new Process();
            // Starts the program named "calc" with no arguments.
            ProcessStartInfo si = new ProcessStartInfo("calc");
            ps.StartInfo = si;
            ps.Start();
        }

        private void bInstruction_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dtts_tools_instruction");
            // Both page types open the same instruction file under the application path. A missing
            // file raises an exception instead of showing a message.
            var page = Tabs.SelectedItem as DXTabItem;
            if (page == null) return;
            var info = page.Tag as PageInfo;
            if (info == null) return;
            switch (info.Type)
            {
                case PageInfo.PageType.TransportMain:
                case PageInfo.PageType.StartPage:
                {
                    string path = FileUtils.GetPath() + @"Instructions\TS.docx";
                    if (!File.Exists(path))
                    {
                        throw new Exception($@"Не найден файл ""{path}"".");
                    }
                    Process.Start(new ProcessStartInfo(path));
                    break;
                }
                default:
                    throw new Exception(string.Format("Не найден файл помощи"));
            }
        }

        private void bDocOptions_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // The options dialog works directly on the loaded declaration; the metric is counted
            // only when the dialog returns true.
            if (fData == null) return;

            SaveFocusedElement();
            var dlg = new dlgTransportOptions();
            dlg.Owner = this;
            dlg.DataSource = fData;

            bool? res = dlg.ShowDialog();
            if (res.HasValue && res.Value)
            {
                Metrics.Inc("dtts_tools_doc_options");
            }
        }

        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Key tips follow the interface setting, and the buttons are refreshed once the window
            // has loaded.
            ribbonControl1.AllowKeyTips = AppData.Properties.InterfaceProperty.SHOWALTTIP;
            RefreshStateButtons();
        }

        private void bFLK_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dtts_tools_flk");
            SaveFocusedElement();
            if (fData != null)
            {
                // A document that has never been saved must be saved first. OK calls the save
                // handler with null arguments, which works because bSave_ItemClick does not read
                // sender or e.
                if (fData.IsNew)
                {
                    if (MessageBox.Show(this, "Перед выполнением проверки ФЛК, необходимо сначала сохранить документ. Сохранить документ?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        bSave_ItemClick(null, null);
                    }
                    else
                    {
                        return;
                    }
                }
            }

            string xmlstr = AppData.Properties.TransitionPeriodProperty.GetPathTDTS();
            List<SaveObject> objs = new List<SaveObject>();
            objs.Add(fData);

            ElDocSave ed = new ElDocSave();
            ed.XMLTemplate = xmlstr;
            // Unlike CreateElCopy, this builds the XML in memory and passes its text to the
            // checker, so nothing is written to disk.
            string strA = ed.CreateDocument(objs,false).OuterXml;

            var res = AppData.ELFLK.Exec(8, strA);

            //Вывод сообщений
            foreach (var item in ed.ErrorList)
            {
                ELFunctionResult er = new ELFunctionResult();
                er.CriticalLevel = ELCriticalLevel.Error;
                er.Message = item.Message;
                er.GoodyNum = item.GoodNum;
                er.Component = item.Component;

                res.Add(er);
            }
            if (res != null && res.Count > 0)
            {
                var win = new ELFLKWindow();
                win.DataSource = res;
                win.Owner = this;
                win.ShowDialog();
            }
            else
            {
                MessageBox.Show(this, "В процессе проверки ФЛК\nошибки  не обнаружены.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void DXRibbonWindow_Activated(object sender, EventArgs e)
        {
            // Each time this window is activated, AppData registers it again as the dictionaries'
            // owner.
            AppData.SetDictionariesOwner(this);
        }

    }
}
