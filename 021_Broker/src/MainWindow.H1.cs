using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using DevExpress.Xpf.Core;

namespace Broker
{
    /// <summary>
    /// The express DT (ДТ для экспресс-грузов) in the main window, as its start-page list (ExpresDTInfo)
    /// opens it: one document at a time, its main sheet and its additional sheets (shipments and goods)
    /// in two tabs. Closing either tab closes the document, asking to save a changed one.
    /// </summary>
    public partial class MainWindow
    {
        private BrokerDataClasses.ExpresDT.ExpresDT fExpresDT;
        private readonly AutoSaver fExpresDTAutoSaver = new AutoSaver(AppData.AutoSaveManager.ExpresDT.AutoSaveFile);

        /// <summary>
        /// A new express DT of the current user (one shipment with one goods item), after the open one
        /// is closed.
        /// </summary>
        public void NewExpresDT()
        {
            if (!CloseExpresDT())
                return;
            var doc = new BrokerDataClasses.ExpresDT.ExpresDT();
            doc.LoadDefaults();
            StartExpresDT(doc);
        }

        public bool ExpresDTAlreadyOpened(Guid id)
        {
            return fExpresDT != null && fExpresDT.ID == id;
        }

        /// <summary>
        /// Opens the stored express DT (the caller has locked it); another user's document opens
        /// read-only. If the open document is kept (Cancel), the new lock is released.
        /// </summary>
        public void LoadExpresDT(Guid id)
        {
            if (!CloseExpresDT())
            {
                DocLocker.Close(id, BrokerDataClasses.DocumentType.ExpresDT);
                return;
            }
            var doc = new BrokerDataClasses.ExpresDT.ExpresDT { ID = id };
            doc.Load();
            doc.IsReadOnly = !doc.UserID.Equals(AppData.UserID);
            StartExpresDT(doc);
        }

        /// <summary>
        /// Opens an express DT file (.xd3, as the start page exports it) as a new document of the
        /// current user.
        /// </summary>
        public void OpenExpresDT()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "*.xd3|*.xd3" };
            if (dialog.ShowDialog(this) != true || !CloseExpresDT())
                return;
            var doc = new BrokerDataClasses.ExpresDT.ExpresDT();
            doc.LoadFromFile(dialog.FileName);
            doc.ID = Guid.Empty;
            doc.NumID = "";
            doc.DocTypeID = BrokerDataClasses.ExpresDT.ExpresDT.DocTypeDocument;
            doc.UserID = AppData.UserID;
            StartExpresDT(doc);
        }

        /// <summary>
        /// Selects the main sheet of the open express DT, building its tabs first when they are not open.
        /// </summary>
        public void OpenExpresDTMain()
        {
            if (fExpresDT == null)
                return;
            DXTabItem main = ExpresDTTabs().FirstOrDefault(t => (t.Tag as PageInfo).UC is ExpresDT.ExpresDT_Main);
            if (main == null)
            {
                var mainPage = new ExpresDT.ExpresDT_Main();
                main = AddExpresDTTab(fExpresDT.HeaderName, mainPage);
                mainPage.Scroll = (ScrollViewer)main.Content;
                mainPage.DataSource = fExpresDT;
                var dopList = new ExpresDT.ExpresDT_DopList();
                AddExpresDTTab("Добавочные листы", dopList);
                dopList.DataSource = fExpresDT;
            }
            Tabs.SelectedItem = main;
        }

        private void StartExpresDT(BrokerDataClasses.ExpresDT.ExpresDT doc)
        {
            fExpresDT = doc;
            fExpresDT.PropertyChanged += ExpresDT_PropertyChanged;
            fExpresDTAutoSaver.Start(fExpresDT);
            OpenExpresDTMain();
        }

        private void ExpresDT_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "HeaderName" || sender != fExpresDT)
                return;
            DXTabItem main = ExpresDTTabs().FirstOrDefault(t => (t.Tag as PageInfo).UC is ExpresDT.ExpresDT_Main);
            if (main != null)
                main.Header = fExpresDT.HeaderName;
        }

        /// <summary>
        /// The tabs of the open express DT: their PageInfo holds the document in Data.
        /// </summary>
        private DXTabItem[] ExpresDTTabs()
        {
            return Tabs.Items.OfType<DXTabItem>().Where(t => t.Tag is PageInfo info && info.Data != null && info.Data == fExpresDT).ToArray();
        }

        private DXTabItem AddExpresDTTab(string header, FrameworkElement page)
        {
            var tab = new DXTabItem { Header = header, AllowHide = DevExpress.Utils.DefaultBoolean.True };
            tab.Content = new ScrollViewer
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = page
            };
            tab.Tag = new PageInfo { Data = fExpresDT, UC = page };
            tab.IsVisibleChanged += ExpresDTTab_IsVisibleChanged;
            Tabs.Items.Add(tab);
            return tab;
        }

        /// <summary>
        /// Hiding an express DT tab (its close button) closes the document; a Cancel in the save
        /// prompt keeps the tab.
        /// </summary>
        private void ExpresDTTab_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!Tabs.IsVisible || (bool)e.NewValue || isLock)
                return;
            ((DXTabItem)sender).Visibility = Visibility.Visible;
            if (CloseExpresDT())
                OpenStartPage();
        }

        /// <summary>
        /// Closes the open express DT: a changed one is saved on Yes (another user's as a new document),
        /// kept open on Cancel; then its autosave stops and is cleared, its lock is released and its
        /// tabs are removed. True when no express DT is open any more.
        /// </summary>
        private bool CloseExpresDT()
        {
            if (fExpresDT == null)
                return true;
            SaveFocusedElement();
            if (fExpresDT.isNeedSave())
            {
                string message = fExpresDT.IsReadOnly
                    ? "Открытый документ имеет аттрибут \"только чтение\". Хотите создать новый документ и сохранить в него изменения?"
                    : "Сохранить экспресс-ДТ?";
                MessageBoxResult result = MessageBox.Show(this, message, "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Cancel)
                    return false;
                if (result == MessageBoxResult.Yes)
                {
                    if (fExpresDT.IsReadOnly)
                    {
                        DocLocker.Close(fExpresDT.ID, BrokerDataClasses.DocumentType.ExpresDT);
                        fExpresDT.SaveAs();
                    }
                    else
                        fExpresDT.Save();
                }
            }
            fExpresDTAutoSaver.Stop();
            fExpresDTAutoSaver.ClearAutoSaveData();
            if (fExpresDT.ID != Guid.Empty)
                DocLocker.Close(fExpresDT.ID, BrokerDataClasses.DocumentType.ExpresDT);
            bool wasLocked = isLock;
            isLock = true;
            try
            {
                foreach (DXTabItem tab in ExpresDTTabs())
                    Tabs.Items.Remove(tab);
            }
            finally
            {
                isLock = wasLocked;
            }
            fExpresDT.PropertyChanged -= ExpresDT_PropertyChanged;
            fExpresDT = null;
            return true;
        }
    }
}
